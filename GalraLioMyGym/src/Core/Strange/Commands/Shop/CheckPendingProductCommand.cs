/*
 * Resumes an unfinished in-app purchase. It waits for the store's product fetch, takes the first
 * pending product, finds the bank shop item with the same InAppId, and dispatches a purchase
 * attempt for it. Retain keeps the command alive across the awaits, and Release is called on the
 * paths that find nothing to buy.
 */
using System.Linq;
using AsyncTools;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class CheckPendingProductCommand : Command
    {
        [Inject]
        public IIapStore IapStore { get; set; }

        [Inject]
        public ShoppingProvider Shop { get; set; }

        [Inject]
        public TryToBuyInAppItem TryToBuyInAppItem { get; set; }

        [Inject]
        public TryToBuyInGameOffer TryToBuyInGameOffer { get; set; }

        [Inject]
        public IOffersProvider OffersProvider { get; set; }

        public override async void Execute()
        {
            Retain();

            var maxDataWaitRetryCount = 30;

            // Polls at most 30 times at 150 ms, about 4.5 s in total, then continues even if the
            // fetch has not completed.
            while (!IapStore.FetchCompleted && maxDataWaitRetryCount-- > 0)
            {
                await AsyncTools.Task.Delay(150);
            }

            if (IapStore.PendingProducts?.Count > 0)
            {
                var product = IapStore.PendingProducts[0];
                var id = product.definition.id;

                Debug.LogWarning("Pending  " + id);

                var value = Shop.InAppShop.GetItems<BankShopItem>().FirstOrDefault(item => item.InAppId.Equals(id));

                Debug.LogWarning("Product  " + value?.InAppId);

                if (value != null)
                {
                    // The product is removed before dispatch, so the next run moves on to the
                    // following pending product.
                    IapStore.PendingProducts.RemoveAt(0);
                    
                    Debug.LogWarning("Try buy");
                    TryToBuyInAppItem.Dispatch(value, () => { });
                }
                else
                {
                    Release();
                }
            }
            else
            {
                Release();
            }
        }
    }
}
