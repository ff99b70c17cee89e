/*
 * Json.NET data classes for shop entries and their prices; each property is filled from the JSON
 * key named in its attribute, and the private setters keep other code from changing it.
 * ItemPriceConfig is the shared price part, and its currency amounts stay raw numbers until
 * PostDeserialize turns them into currency objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class EquipDecorShopConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public int Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("mesh_prefab")]
        public string Mesh { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }
    }

    [JsonObject]
    public class InteriorShopConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public int Id { get; private set; }

        public InteriorConfig Interior { get; set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }

        [JsonProperty("level")]
        public int Level { get; private set; }

        /// <summary>An add-on shop entry that takes the default shop's item with the same Id.</summary>
        [JsonProperty("inheritFromDefaultShop")]
        public bool InheritFromDefaultShop { get; private set; }
    }

    public class ItemPriceConfig
    {
        [JsonProperty("currencies")]
        public IDictionary<CurrencyType, int> CurrencyDictionary { get; private set; } = new Dictionary<CurrencyType, int>();

        public List<ICurrency> Currencies { get; private set; } = new List<ICurrency>();

        /// <summary>
        /// Call this once deserialization is done. Each currency and amount pair in the JSON map
        /// goes through the factory, in the dictionary's enumeration order, and the result replaces
        /// Currencies. Until then Currencies stays the empty list it started as.
        /// </summary>
        public void PostDeserialize(Func<CurrencyType, int, ICurrency> currencyFactoryMethod)
        {
            this.Currencies = this.CurrencyDictionary.Select(pair => currencyFactoryMethod(pair.Key, pair.Value)).ToList();
        }

        [JsonProperty("resources")]
        public IDictionary<StorableType, int> Resources { get; private set; } = new Dictionary<StorableType, int>();

        [JsonProperty("level")]
        public int Level { get; private set; }
    }
}
