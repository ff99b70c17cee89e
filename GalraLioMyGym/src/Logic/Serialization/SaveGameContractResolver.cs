/*
 * Json.NET contract resolver shared through a lazily created instance. Types marked with
 * PersistentProxyAttribute, directly or through a base class, get a PersistentProxyConverter
 * unless they already declare a JsonConverterAttribute; every other type gets the default
 * contract.
 */
using System;
using Newtonsoft.Json.Serialization;
using GalraLio.MyGym.Logic.Serialization.Converters;

namespace GalraLio.MyGym.Logic.Serialization
{
	public class SaveGameContractResolver : DefaultContractResolver
	{
		private static SaveGameContractResolver _instance;

		public static IContractResolver Instance
		{
			get
			{
				if(_instance == null)
					_instance = new SaveGameContractResolver();
				return _instance;
			}
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			if (Attribute.IsDefined(objectType, typeof(PersistentProxyAttribute), inherit: true) &&
			    !Attribute.IsDefined(objectType, typeof(Newtonsoft.Json.JsonConverterAttribute), inherit: true))
			{
				var contract   = base.CreateContract(objectType);
				contract.Converter = new PersistentProxyConverter();
				return contract;
			}

			return base.CreateContract(objectType);
		}
	}
}
