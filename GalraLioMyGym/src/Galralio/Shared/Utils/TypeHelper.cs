using System;
using System.Linq;
using UnityEngine;

namespace GalraLio.Shared.Utils
{
	/// <summary>
	/// Builds objects from type names stored by fields marked with TypeSelectAttribute.
	/// </summary>
	public static class TypeHelper
	{
		/// <summary>
		/// Creates an instance of the type named typeName, which must be a concrete type derived
		/// from T with a parameterless constructor. The name may be assembly-qualified, a full name
		/// or a plain class name. Returns null when the name is empty, matches no such type or the
		/// constructor fails; logErrors writes the reason to the log.
		/// </summary>
		public static T CreateInstanceOf<T>(string typeName, bool logErrors = true) where T : class
		{
			var type = FindType<T>(typeName);
			if (type == null)
			{
				if (logErrors)
					Debug.LogError("TypeHelper: no type " + typeName + " derived from " + typeof(T).Name);
				return null;
			}

			try
			{
				return (T)Activator.CreateInstance(type);
			}
			catch (Exception e)
			{
				if (logErrors)
					Debug.LogError("TypeHelper: cannot create " + type.FullName + ": " + e.Message);
				return null;
			}
		}

		private static Type FindType<T>(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return null;

			bool Fits(Type t) => t != null && !t.IsAbstract && typeof(T).IsAssignableFrom(t);

			var direct = Type.GetType(typeName, false);
			if (Fits(direct))
				return direct;

			var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
			{
				try { return a.GetTypes(); }
				catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
			}).Where(Fits).ToList();

			return types.FirstOrDefault(t => t.FullName == typeName)
			       ?? types.FirstOrDefault(t => t.Name == typeName);
		}
	}
}
