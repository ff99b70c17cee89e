/*
 * JSON config for a sport resource keyed by storable type: its name, unlock time in seconds, a
 * bucks amount read from key "bucs", and its price.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Sport
{
    public class SportResourceConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public StorableType Id { get; private set; }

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
