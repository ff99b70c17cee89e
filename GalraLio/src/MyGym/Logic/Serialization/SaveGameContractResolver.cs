/*
 * Provides a shared contract resolver that gives every type marked with PersistentProxyAttribute a
 * PersistentProxyConverter. The exception is a type that names its own converter through
 * JsonConverterAttribute, which then takes precedence.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using GalraLio.MyGym.Logic.Serialization.Converters;

namespace GalraLio.MyGym.Logic.Serialization
{	
	public class SaveGameContractResolver : DefaultContractResolver
	{
		static SaveGameContractResolver _instance;

		/// <summary>
		/// Created lazily on first access and then reused, so the contracts DefaultContractResolver
		/// caches per instance are built once.
		/// </summary>
		public static IContractResolver Instance
		{
			get {
				if (_instance == null) {
					_instance = new SaveGameContractResolver();
				}
				return _instance;
			}
		}

		protected override JsonContract CreateContract(Type objectType) {
			if (Attribute.IsDefined(objectType, typeof(PersistentProxyAttribute), inherit: true) 
				&& !Attribute.IsDefined(objectType, typeof(JsonConverterAttribute), inherit: true)) {
				JsonContract persistentProxyContract = base.CreateContract(objectType);
				// Because the converter is set on the contract, serializer settings don't need to
				// list it.
				persistentProxyContract.Converter = new PersistentProxyConverter();
				return persistentProxyContract;
			} else {
				return base.CreateContract(objectType);
			}
		}
	}
}
