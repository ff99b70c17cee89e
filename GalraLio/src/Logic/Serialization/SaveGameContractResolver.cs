/*
 * Builds the serializer contracts for save data: a type carrying PersistentProxyAttribute,
 * directly or by inheritance, gets a PersistentProxyConverter unless it already declares its own
 * JsonConverter, and every other type keeps the default contract.
 */
using Logic.Serialization.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace Logic.Serialization
{
	public class SaveGameContractResolver : DefaultContractResolver
	{
		private static SaveGameContractResolver _instance;

		public static IContractResolver Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SaveGameContractResolver();
				}
				return _instance;
			}
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			if (Attribute.IsDefined(objectType, typeof(PersistentProxyAttribute), inherit: true) && !Attribute.IsDefined(objectType, typeof(JsonConverterAttribute), inherit: true))
			{
				JsonContract jsonContract = base.CreateContract(objectType);
				jsonContract.Converter = new PersistentProxyConverter();
				return jsonContract;
			}
			return base.CreateContract(objectType);
		}
	}
}
