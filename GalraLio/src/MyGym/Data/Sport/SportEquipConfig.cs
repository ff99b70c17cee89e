/*
 * Json.NET data class for one piece of sport equipment: its id, name, mesh prefab, price, the
 * upgrade level it requires and a room location id, each read from the JSON key in its attribute
 * and set through a private setter.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Data.Json;


namespace GalraLio.MyGym.Data.Sport
{
    [JsonObject]
    public class SportEquipConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public int Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }

        [JsonProperty("mesh_prefab")]
        public string Mesh { get; private set; }

        [JsonProperty("requiredUpgradeLevel")]
        public int RequiredUpgradeLevel { get; private set; }

        [JsonProperty("sportEquipRoomLocId")]
        public string RoomLocId { get; private set; }
    }
}
