/*
 * Sport equipment config read from JSON. JsonProperty names map the keys onto properties with
 * private setters, so deserialization fills them. It exposes both a single price and a list of
 * prices.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Sport
{
    [JsonObject]
    public class SportEquipConfig : IHasPriceConfig, IHasMultiPriceConfig
    {
        [JsonProperty("id")]
        public int Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }

        [JsonProperty("multiprice")]
        public List<ItemPriceConfig> MultiPriceConfigs { get; private set; }

        [JsonProperty("mesh_prefab")]
        public string Mesh { get; private set; }

        [JsonProperty("requiredUpgradeLevel")]
        public int RequiredUpgradeLevel { get; private set; }

        [JsonProperty("sportEquipRoomLocId")]
        public string RoomLocId { get; private set; }
    }
}
