/*
 * Opens the shared buy-with-resources view for a cost and works out how much extra premium
 * currency would cover what the player lacks. The view is filled from the cost, shown and wired to
 * the buy callback before the shortfall is priced. The total is then written back onto the view,
 * which is also returned to the caller.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Presentation.Helpers
{
    public static class PresentationBuyHelper
    {
        public static BuyWithResourcesView BuyWithResources(GUIRoot gui,
            IPlayerProfileInteractionProvider playerProfile, Cost cost, System.Action buyCallback)
        {
            // Only cost types that include resources are accepted; any other type logs an error
            // and returns null without touching the view, so callers must handle a null result.
            if (cost.type != Cost.CostType.ResourcesAndCoins && cost.type != Cost.CostType.ResourcesOnly)
            {
                Debug.LogError("BuyWithResources wrong cost type");
                return null;
            }
            IStorage storage = playerProfile.storage;

            // priceOn gates only the coin shortfall; resource shortfalls below are priced whatever
            // the cost value is.
            bool priceOn = cost.value > 0;

            BuyWithResourcesView buyWithResourcesView = gui.buyWithResources;
            buyWithResourcesView.costView.Mediator.SetView(cost, playerProfile);
            buyWithResourcesView.Show();
            buyWithResourcesView.genericView.SetButtonCallback("btnBuy", buyCallback);

            int coinDiff = 0;

            // A coin shortfall counts only when the cost also includes coins; e.g. a value of 500
            // with 320 coins held gives coinDiff 180.
            if (cost.type == Cost.CostType.ResourcesAndCoins && cost.value > playerProfile.coins)
            {
                coinDiff = cost.value - playerProfile.coins;
            }

            int price = 0;

            if (priceOn && coinDiff > 0)
            {
                int bucksToSpend = CurrencyExchange.CoinsToFitBucks(coinDiff);
                price += bucksToSpend;
            }

            // Each resource adds its unit price times the missing units, and only when need
            // exceeds stock; e.g. needing 5 with 2 stored prices 3 units, while fully stocked
            // resources and an empty list add nothing.
            price += (from res in cost.resources
                      let resNeeded = res.Value
                      let resInStorage = storage.GetResourcesCount(res.Key)
                      let needsBuying = resNeeded > resInStorage
                      where needsBuying
                      select CurrencyExchange.PriceInFitbucks(res.Key) * (resNeeded - resInStorage)).Sum();

            buyWithResourcesView.priceTotal = price;
            buyWithResourcesView.extraPriceOn = price > 0;

            return buyWithResourcesView;
        }
    }
}
