/*
 * Resolves type names found in saved data through a fixed table of assembly-name and type-name
 * pairs, falling back to a parent binder when no pair matches. This lets saved names be redirected
 * to other types on load. Writing type names is left to the parent binder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Serialization
{
	public class SaveGameSerializationBinder : SerializationBinder
	{
		#region Fields

		private SerializationBinder parentBinder;
		private Dictionary<TypeNameKey, Type> typeNameToTypeMap;

		#endregion

		#region Constructors

		/// <summary>
		/// Dictionary.Add throws ArgumentException if two mappings share the same assembly name and
		/// type name pair.
		/// </summary>
		public SaveGameSerializationBinder(SerializationBinder parentBinder, SerializationTypeMapping[] readTypeMapping) {
			this.parentBinder = parentBinder;

			typeNameToTypeMap = new Dictionary<TypeNameKey, Type>(capacity: readTypeMapping.Length);
			foreach(SerializationTypeMapping typeMap in readTypeMapping) {
				typeNameToTypeMap.Add(new TypeNameKey(typeMap.assemblyName, typeMap.typeName), typeMap.type);
			}
		}

		#endregion


		public override Type BindToType(string assemblyName, string typeName) {
			Type resultType;
			// Both names must match exactly and case-sensitively; a match on the type name alone
			// falls through to the parent binder.
			if (typeNameToTypeMap.TryGetValue(new TypeNameKey(assemblyName, typeName), out resultType)) {
				return resultType;
			}
			else {
				return parentBinder.BindToType(assemblyName, typeName);
			}
		}

		public override void BindToName(Type serializedType, out string assemblyName, out string typeName) {
			parentBinder.BindToName(serializedType, out assemblyName, out typeName);
		}


		#region Embedded Types

		internal struct TypeNameKey
		{
			internal readonly string AssemblyName;
			internal readonly string TypeName;

			public TypeNameKey(string assemblyName, string typeName) {
				AssemblyName = assemblyName;
				TypeName = typeName;
			}

			/// <summary>
			/// XORs the two hashes, counting a null name as 0; keys whose hashes collide are still
			/// told apart by Equals.
			/// </summary>
			public override int GetHashCode() {
				return (AssemblyName == null ? 0 : AssemblyName.GetHashCode()) ^ (TypeName == null ? 0 : TypeName.GetHashCode());
			}

			public override bool Equals(object obj) {
				if (!(obj is TypeNameKey)) {
					return false;
				}
				return Equals((TypeNameKey)obj);
			}

			public bool Equals(TypeNameKey other) {
				return 
					AssemblyName == other.AssemblyName &&
					TypeName == other.TypeName;
			}
		}

		#endregion
	}
}
