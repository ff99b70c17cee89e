/*
 * Serialised form of an Account, stored by Newtonsoft.Json under the keys currency, amount and
 * spent.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
	public class AccountSaveModel
	{
		[JsonProperty("currency")] public CurrencyType Type { get; set; }
		[JsonProperty("amount")] public int Amount { get; set; }
		[JsonProperty("spent")] public int Spent { get; set; }
	}
}
