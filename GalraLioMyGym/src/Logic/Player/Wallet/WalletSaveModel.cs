/*
 * Save component registered under the name Wallet, holding the account save models under the JSON
 * key accounts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    [SaveComponent("Wallet")]
    public class WalletSaveModel : IComponentSave
    {
        [JsonProperty("accounts")]
        public List<AccountSaveModel> Accounts { get; set; }
    }
}
