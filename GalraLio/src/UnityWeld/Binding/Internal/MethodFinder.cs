/*
 * Lists the public instance methods marked with BindingAttribute on every component of a
 * GameObject, each wrapped with its component type as a bindable member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace UnityWeld.Binding.Internal
{
	public static class MethodFinder
	{
		private static readonly HashSet<Type> hiddenTypes = new HashSet<Type>
		{
			typeof(AbstractMemberBinding),
			typeof(OneWayPropertyBinding),
			typeof(TwoWayPropertyBinding),
		};

		public static IEnumerable<BindableMember<MethodInfo>> GetBindableProperties(GameObject gameObject)
		{
			// Null entries are filtered out before GetType is called on them.
			return gameObject.GetComponents<Component>()
				.Where(component => component != null)
				.SelectMany(component =>
				{
					var type = component.GetType();
				
					return type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
						.Select(p => new BindableMember<MethodInfo>(p, type));
				})
				.Where(m => !hiddenTypes.Contains(m.ViewModelType))
				.Where(m => m.Member.GetCustomAttributes(typeof(BindingAttribute), false).Any())
				.Where(m => !m.Member.GetCustomAttributes(typeof(ObsoleteAttribute), true).Any());
		}
	}
}
