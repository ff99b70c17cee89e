using System;
using UnityEngine;

namespace GalraLio.Shared.Utils
{
	/// <summary>
	/// Marks a field for a type picker restricted to types derived from InterfaceType.
	/// </summary>
	public class TypeSelectAttribute : PropertyAttribute
	{
		public Type InterfaceType;

		public Type AttributeType;

		/// <param name="interfaceType">Base type from which all other types will be found</param>
		public TypeSelectAttribute(Type interfaceType)
		{
			this.InterfaceType = interfaceType;
		}
	}
}
