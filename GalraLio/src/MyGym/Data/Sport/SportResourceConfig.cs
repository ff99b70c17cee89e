/*
 * Json.NET data class for one sport resource, keyed by its ResourceType. Besides name and price it
 * carries an unlock time in seconds and a bucks amount, which is read from the JSON key "bucs".
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Data.Sport
{
    public class SportResourceConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public ResourceType Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("unlockTimeSeconds")]
        public float UnlockTimeSeconds { get; private set; }

        [JsonProperty("bucs")]
        public int Bucks { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }
    }
}
