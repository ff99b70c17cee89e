/*
 * Buys a shop item for the player. When the profile can cover the price it pays directly;
 * otherwise, if allowed, it offers through a modal dialog to pay the missing non-FitBucks
 * currencies in FitBucks. Every successful path spends money, calls OnItemBought and dispatches
 * ItemBought, in that order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Shop
{
	public class Cashier: ICashier
	{
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject] public IModalDialog ModalDialog { get; set; }

		[Inject] public ItemBought ItemBought { get; set; }

		public async Task<bool> TryToBuy<T>(T item, bool allowBuyForFitbucks) where T : ShopItem
		{
			if(!item.AvailableToBuy)
			{
				return false;
			}

			var moneyInfo = new SpendingInfo(item.Category, item.Name);
			if(PlayerProfile.CanSpend(item.Price))
			{
				PlayerProfile.SpendMoney(item.Price, moneyInfo);
				item.OnItemBought();
				ItemBought.Dispatch(item);
				return true;
			}
			else if(allowBuyForFitbucks)
			{
				var shortage = PlayerProfile.GetPriceShortage(item.Price);
				// Resources can't be converted, so any resource shortage fails the purchase before
				// a dialog is shown.
				if(shortage.Resources.Any())
				{
					return false;
				}

				var fitbucks = shortage.FitBucks();
				// Conversion is offered only when the shortage has no FitBucks part; a FitBucks
				// shortage goes to FireNotEnoughFitBucks instead.
				if(fitbucks == null)
				{
					int bucksPrice = shortage.Currencies.Sum(currency => currency.ToFitBucks().Amount);

					// The && short-circuits, so a declined dialog spends nothing. The FitBucks
					// charge, priced at level 0, runs only after the player accepts, and a failed
					// charge returns false.
					if(await ModalDialog.ProposeToBuyWithBucks(shortage.Currencies, bucksPrice) &&
						PlayerProfile.SpendMoney(new ItemPrice(bucksPrice.Of<FitBucks>(), 0), new SpendingInfo($"{item.Category} (with conversion)", item.Name)))
					{
						// Once the shortfall is paid in FitBucks, only the amounts the player
						// actually holds of the price are spent.
						PlayerProfile.SpendMoney(PlayerProfile.GetAvailableAmounts(item.Price), moneyInfo);

						item.OnItemBought();
						ItemBought.Dispatch(item);
						return true;
					}
				}
				else
				{
					FireNotEnoughFitBucks(item.Price);
				}
			}

			return false;
		}

		private void FireNotEnoughFitBucks(ItemPrice price)
		{
			PlayerProfile.SpendMoney(price, new SpendingInfo("", ""));
		}
	}
}
