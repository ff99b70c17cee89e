/*
 * Saved wallet data, one AccountSaveModel per account, stored under the JSON key accounts in the
 * Wallet save component.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
	[SaveComponent("Wallet")]
	public class WalletSaveModel : IComponentSave
	{
		[JsonProperty("accounts")]
		public List<AccountSaveModel> Accounts { get; set; }
	}
}
