/*
 * Uses reflection to subscribe methods marked with BindBridgeEventAttribute on one object to named
 * events on another, and to remove those subscriptions again. BindEvents and UnbindEvents both
 * walk the component's methods across its whole type hierarchy through IterateMethodInfoToBase.
 * For each marked method they look up the event on the target's runtime type and build a delegate
 * bound to the component. They then invoke the event's add or remove accessor. Binding stops at
 * the first failure and logs to the Unity console, while unbinding silently skips failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BridgeBinder
{

	/// <summary>
	/// Bind events and methods to other object events and methods
	/// </summary>
	public class BindHelper
	{
		/// <summary>
		///  Bind to bind methods to events (by already attached [BindBridgeEvent] attribute to the methods)
		///  </summary>
		public static bool BindEvents(object component, object bindToComponent)
		{
			var componentType = component.GetType();
			var bindTargetType = bindToComponent.GetType();

			// Because methodBindingFlags includes DeclaredOnly, each level yields only its own
			// methods, so private methods of base classes are found as well.
			var methodInfosToBind = IterateMethodInfoToBase(componentType, methodBindingFlags);

			foreach (var bindMethodInfo in methodInfosToBind)
			{
				var bindEventAttribute = (BindBridgeEventAttribute)Attribute.GetCustomAttribute(bindMethodInfo, typeof(BindBridgeEventAttribute), true);

				if (bindEventAttribute != null && bindEventAttribute.EventName != null && bindEventAttribute.EventName != string.Empty)
				{
					var eventInfo = bindTargetType.GetEvent(bindEventAttribute.EventName, eventBindingFlags);
					if (eventInfo == null)
					{
						global::UnityEngine.Debug.LogError(
													string.Format("BindBridge.BindEvents: Cannot find event \"{0}\" in object \"{1}\" ", bindEventAttribute.EventName, bindToComponent)
													+ string.Format("({0}) to bind method \"{1}\" in object \"{2}\" ({3}),",bindTargetType.Name, bindMethodInfo.Name, component, componentType.Name)
													+ " probably wrong event name in attribute [BindBridgeEvent]."
													);
						// Returning here leaves methods bound earlier in this loop still
						// subscribed; nothing is rolled back.
						return false;
					}

					Delegate delegateHandler = null;
					try
					{
						// CreateDelegate throws when the method signature doesn't fit the event's
						// handler type; the empty catch leaves delegateHandler null so the check
						// below reports it.
						delegateHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, component, bindMethodInfo);
					}
					catch (Exception) { /* don't care */}
					if (delegateHandler == null)
					{
						global::UnityEngine.Debug.LogError(
							string.Format("BindBridge.BindEvents: Failed to create delegate to bind method \"{0}\" ", bindMethodInfo.Name)
							+string.Format("in object \"{0}\" ({1}) to event \"{2}\" ", component, componentType.Name, bindEventAttribute.EventName)
							+ string.Format("in object \"{0}\" ({1}),",bindToComponent, bindTargetType.Name)
							+" probably incompatible types or wrong event name in attribute [BindBridgeEvent]."
							);
						
						return false;
					}

					try
					{

						// Passing true also returns non-public accessors; if there is no add
						// accessor, the method is skipped and still counts as success.
						var addMethod = eventInfo.GetAddMethod(true);
						if(addMethod != null)
							addMethod.Invoke(bindToComponent, new object[] { delegateHandler });
					}
					catch (Exception) 
					{
						global::UnityEngine.Debug.LogError(
							string.Format("BindBridge.BindEvents: Failed to add event handler delegate to bind method \"{0}\" ", bindMethodInfo.Name)
							+ string.Format("in object \"{0}\" ({1}) to event \"{2}\" in object \"{3}\" ", component, componentType.Name, bindEventAttribute.EventName, bindToComponent)
							+ string.Format("({0}), probably incompatible types or wrong event name in attribute [BindBridgeEvent].",bindTargetType.Name
							));
						
						return false;
					
					}
				}
			}

			// This is also reached when the component has no marked methods at all.
			return true;
		}



		public static void UnbindEvents(object component, object bindToComponent)
		{
			if(component == null || bindToComponent == null) return;

			var componentType = component.GetType();
			var bindTargetType = bindToComponent.GetType();

			var methodInfosToBind = IterateMethodInfoToBase(componentType, methodBindingFlags);

			foreach (var bindMethodInfo in methodInfosToBind)
			{
				var bindEventAttribute = (BindBridgeEventAttribute)Attribute.GetCustomAttribute(bindMethodInfo, typeof(BindBridgeEventAttribute), true);

				if (bindEventAttribute != null && bindEventAttribute.EventName != null && bindEventAttribute.EventName != string.Empty)
				{
					var eventInfo = bindTargetType.GetEvent(bindEventAttribute.EventName, eventBindingFlags);
					if (eventInfo == null)
					{
						// Unlike binding, a missing event or unbuildable delegate only skips that
						// method, so the remaining subscriptions are still removed.
						continue;
					}

					Delegate delegateHandler = null;
					try
					{
						delegateHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, component, bindMethodInfo);
					}
					catch (Exception) { /* don't care */}
					if (delegateHandler == null)
					{
						continue;
					}
					

					try
					{

						// Removal works with a freshly created delegate because delegates compare
						// equal by target and method.
						var removeMethod = eventInfo.GetRemoveMethod(true);
						if(removeMethod != null)
							removeMethod.Invoke(bindToComponent, new object[] { delegateHandler });
					}
					catch (Exception) { 
					}
				}
			}
		}


		/// <summary>
		/// Without DeclaredOnly, GetEvent also finds public and protected events inherited by the
		/// target type, but not private events declared in its base classes.
		/// </summary>
		static readonly BindingFlags eventBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly BindingFlags methodBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;


		/// <summary>
		/// Extens the object.GetType() functionality to base types as well.
		/// Eg: GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		/// </summary>
		private static IEnumerable<MethodInfo> IterateMethodInfoToBase(Type type, BindingFlags bindingFlags, params Type[] stopBaseTypes)
		{
			// With no stop types the params array is empty, so the walk runs up to System.Object;
			// a listed type ends the walk before that type's methods are yielded.
			while (type != null && (stopBaseTypes == null || (stopBaseTypes.Length == 0 || !stopBaseTypes.Contains(type))))
			{
				var componentTypeMethods = type.GetMethods(bindingFlags);

				if (componentTypeMethods != null)
				{
					foreach (var componentMethod in componentTypeMethods)
						yield return componentMethod;
				}

				// BaseType is null above System.Object, which ends the loop.
				type = type.BaseType;
			}
		}

	}

}
