/*
 * Reward bundle for one offer item, read from JSON by the listed keys; a key missing from the JSON
 * leaves its number at zero and its dictionary null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOfferContent
    {
        [JsonProperty("coins")]
        public int Coins { get; set; }

        [JsonProperty("bucks")]
        public int Bucks { get; set; }

        [JsonProperty("resources")]
        public IDictionary<StorableType, int> Resources { get; set; }

        [JsonProperty("xmasCurrencies")]
        public IDictionary<CurrencyType, int> XmasCurrencies { get; set; }
    }
}
