using System;
using System.Text;
using System.Runtime.Serialization;
using System.Reflection;

using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
	/// <summary>
	/// Stores the path and a type name stripped of assembly details, so the serialized data
	/// survives assembly version changes.
	/// </summary>
	[Serializable]
	public abstract class LazyLoadResourceBase
	{
		// fully qualified names of the resource type
		// sadly, we cannot serialize & inspect System.Type
		// we can serialize a type name, but are not (easily)
		// expose it for inspection in the editor
		[SerializeField]
		protected string resourcePath;
		[SerializeField]
		protected string resourceGuid;
		[SerializeField]
		protected string resourceTypeName;
		
		private System.Type cachedType;

		public string ResourcePath { get { return resourcePath; } }

		/// <summary>
		/// Resolved lazily after deserialization, because only the type name is serialized.
		/// </summary>
		public Type ResourceType
		{
			get
			{
				if(cachedType == null)
					cachedType = LazyLoadResourceBase.ResolveResourceType(resourceTypeName);
				
				return cachedType;
			}
		}
		
		// use subclass Resource getter to cast Resource,
		// which is implicitly converted to subclass
		// generic ResourceT type, to a UnityEngine.Object
		// so that we may call UnityEngine.Resource.UnloadAsset(Resource)
		protected UnityEngine.Object Resource { get; set; }
		
		/// <summary>
		/// Records the type name at construction so that instances created in code and serialized
		/// instances carry the same value.
		/// </summary>
		protected LazyLoadResourceBase(Type resourceType)
		{
			resourceTypeName = LazyLoadResourceBase.GetTypeName(resourceType);
			cachedType = resourceType;
		}
		
		public void Unload()
		{
			if(Resource != null)
			{
				Resources.UnloadAsset(Resource);
				Resource = null;
			}
		}
		
		/// <summary>
		/// Returns null and logs when the name cannot be resolved, rather than throwing.
		/// </summary>
		public static Type ResolveResourceType(string resourceTypeName)
		{
			string typeName, assemblyName;
			LazyLoadResourceBase.SplitFullyQualifiedTypeName(resourceTypeName, out typeName, out assemblyName);
			
			Type resourceType = null;
			try
			{
				resourceType = LazyLoadResourceBase.BindToType(assemblyName, typeName);
			}
			catch(Exception e)
			{
				Debug.LogErrorFormat("Error resolving serialized resource type name '{0}': {1}.", resourceTypeName, e);
			}
			
			return resourceType;
		}
		
		/// <summary>
		/// Falls back to scanning loaded assemblies for a full-name match, then to Type.GetType
		/// when there is no assembly part.
		/// </summary>
		private static System.Type BindToType(string assemblyName, string typeName)
		{
			if (assemblyName != null)
			{
				Assembly assembly = Assembly.Load(assemblyName);
				if (assembly == null)
				{
					// if the assembly wasn't found maybe its a dynamic type or some other issue???
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					foreach (Assembly a in assemblies)
					{
						if (a.FullName == assemblyName)
						{
							assembly = a;
							break;
						}
					}
				}

				if(assembly == null)
				{
					throw new SerializationException(
						String.Format("Could not load assembly '{0}'.", assemblyName));
				}

				Type type = assembly.GetType(typeName);
				if (type == null)
				{
					throw new SerializationException(
						String.Format("Could not find type '{0}' in assembly '{1}'.", typeName, assembly.FullName));
				}

				return type;
			}

			return Type.GetType(typeName);
		}
		
		// strips the assembly details from the generic arguments of the type name
		private static string GetTypeName(Type t, SerializationBinder binder = null)
		{
			string result;
			if (binder != null)
			{
				string assemblyName, typeName;
				binder.BindToName(t, out assemblyName, out typeName);
				result = typeName + (assemblyName == null ? "" : ", " + assemblyName);
			}
			else
			{
				result = t.AssemblyQualifiedName;
			}

			return RemoveAssemblyDetails(result);
		}
		
		/// <summary>
		/// For example, "A.B[[C, Lib, Version=1.0]], Lib, Version=1.0" becomes "A.B[[C, Lib]],
		/// Lib". Inside each bracket level the first comma is kept and everything from the second
		/// comma to the bracket is dropped.
		/// </summary>
		private static string RemoveAssemblyDetails(string fullyQualifiedTypeName)
		{
			StringBuilder sbFullyQualifiedTypeName = new StringBuilder();

			// loop through the type name and filter out qualified assembly details from nested type names
			bool writingAssemblyName = false;
			bool skippingAssemblyDetails = false;
			for (int i = 0; i < fullyQualifiedTypeName.Length; i++)
			{
				char currentChar = fullyQualifiedTypeName[i];
				switch (currentChar)
				{
					case '[':
						writingAssemblyName = false;
						skippingAssemblyDetails = false;
						sbFullyQualifiedTypeName.Append(currentChar);
						break;
					case ']':
						writingAssemblyName = false;
						skippingAssemblyDetails = false;
						sbFullyQualifiedTypeName.Append(currentChar);
						break;
					case ',':
						if (!writingAssemblyName)
						{
							writingAssemblyName = true;
							sbFullyQualifiedTypeName.Append(currentChar);
						}
						else
						{
							skippingAssemblyDetails = true;
						}
						break;
					default:
						if (!skippingAssemblyDetails)
						{
							sbFullyQualifiedTypeName.Append(currentChar);
						}
						break;
				}
			}

			return sbFullyQualifiedTypeName.ToString();
		}
		
		/// <summary>
		/// Splits at the first comma outside brackets, so commas inside generic arguments remain
		/// part of the type name.
		/// </summary>
		private static void SplitFullyQualifiedTypeName(string fullyQualifiedTypeName, out string typeName, out string assemblyName)
		{
			// TypeStringlookslike:"MyNamespace.MyClass[],MyAssembly,Version=3.3,Culture=neutral,PublicKeyToken=null" 
			int? assemblyDelimiterIndex = LazyLoadResourceBase.GetAssemblyDelimiterIndex(fullyQualifiedTypeName);

			if (assemblyDelimiterIndex != null)
			{
				typeName = fullyQualifiedTypeName.Substring(0, assemblyDelimiterIndex.GetValueOrDefault()).Trim();
				assemblyName = fullyQualifiedTypeName.Substring(assemblyDelimiterIndex.GetValueOrDefault() + 1, fullyQualifiedTypeName.Length - assemblyDelimiterIndex.GetValueOrDefault() - 1).Trim();
			}
			else
			{
				typeName = fullyQualifiedTypeName;
				assemblyName = null;
			}
		}
		
		/// <summary>
		/// Returns null when no top-level comma exists, which means the name has no assembly part.
		/// </summary>
		private static int? GetAssemblyDelimiterIndex(string fullyQualifiedTypeName)
		{
			int firstDelimiter = 0;

			// loop through the type name and skip any bracked expressions (generic associations and array subscripts)
			for (int i = 0; i < fullyQualifiedTypeName.Length; i++)
			{
				switch (fullyQualifiedTypeName[i])
				{
					case '[':
						firstDelimiter++;
						break;
					case ']':
						firstDelimiter--;
						break;
					case ',':
						if (firstDelimiter == 0)
						{
							return i;
						}
						break;
				}
			}

			return null;
		}
	}
}
