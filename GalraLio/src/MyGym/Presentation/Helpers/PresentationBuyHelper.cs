using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Helpers {
	public static class PresentationBuyHelper {
		/// <summary>
		/// To use this call this from any presenter
		/// </summary>
		public static BuyWithResourcesView BuyWithResources(GUIRoot gui, 
			IPlayerProfileInteractionProvider playerProfile, 
			Cost cost, System.Action buyCallback) {
			// Coin-only and other cost types are rejected here, and the caller gets null instead
			// of a window.
			if (cost.type!=Cost.CostType.ResourcesAndCoins && 
			    cost.type!=Cost.CostType.ResourcesOnly) {
				Debug.LogError("BuyWithResources wrong cost type");
				return null;
			}

			LogicStorage storage = playerProfile.storage;
			bool coinPriceOn = (cost.value > 0);
		    var window = gui.buyWithResources;
			window.costView.mediator.SetView(cost, playerProfile);
			window.Show();
			window.genericView.SetButtonCallback("btnBuy", buyCallback);
			int coinsNeeded = 0;
			if (cost.type==Cost.CostType.ResourcesAndCoins &&
			    cost.value > playerProfile.coins) {
				// Only the missing part of the coin price is charged, never the full price.
				coinsNeeded = cost.value - playerProfile.coins;
			}
			int extraCost = 0;
			if (coinPriceOn && coinsNeeded>0) {
				int bucksNeeded = Cost.CoinsToFitBucks(coinsNeeded);
				extraCost += bucksNeeded;
			}
			// Per resource, only the shortfall is priced, so stock at or above the required amount
			// adds nothing. For example, needing 10 with 7 in storage adds 3 times that resource's
			// premium price.
			extraCost += cost.resources
					// projecting result struct that matches
				.Select(res => new {res, resInStorage = storage.GetResourcesCount(res.Key)})
                // projeting price of resource needed
                .Select(a => new {a.res, a.resInStorage, priceOn = a.res.Value > a.resInStorage})
					// leave only resourses with price on
				.Where(a => a.priceOn)
					// return price it fitbucks
				.Select(a=>Cost.RecourcePriceInFitbucks(a.res.Key) * (a .res.Value - a.resInStorage))
					// sum this up
				.Sum();

			// show extra cost if needed
			window.priceTotal = extraCost;
            // The extra price is shown only when something is missing.
            window.extraPriceOn = (extraCost > 0);

			return window;
		}
	}
}
