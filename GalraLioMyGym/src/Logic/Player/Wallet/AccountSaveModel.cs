/*
 * Saved form of one account, mapped by Newtonsoft.Json to the keys currency, amount and spent.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class AccountSaveModel
    {
        [JsonProperty("currency")] 
        public CurrencyType Type { get; set; }
        [JsonProperty("amount")]
        public int Amount { get; set; }
        [JsonProperty("spent")]
        public int Spent { get; set; }
    }
}
