/*
 * Describes a shop item read from JSON: id, name, mesh prefab path and a single price, plus a list
 * of further price configs.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.Utils;

namespace GalraLio.MyGym.Data
{
   [JsonObject]
   public class EquipDecorShopConfig : IHasPriceConfig, IHasMultiPriceConfig
   {
      [JsonProperty("id")]
      public int Id { get; private set; }
      
      [JsonProperty("name")]
      public string Name { get;  private set; }
      
      // resource asset
      [JsonProperty("mesh_prefab")]
      public string Mesh { get; private set; }
	  
      [JsonProperty("price")]
      public ItemPriceConfig PriceConfig { get; private set; }

      [JsonProperty("multiprice")]
      public System.Collections.Generic.List<ItemPriceConfig> MultiPriceConfigs { get; private set; } = new System.Collections.Generic.List<ItemPriceConfig>();
   }
}
