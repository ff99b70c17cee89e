/*
 * Builds the one-time-offer shop like the default shop. Its bank items are parsed with the
 * additional in-app modifier provider, which is the only difference.
 */
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Represent one time offer shop
    /// </summary>
    public sealed class OneTimeOfferShop : BaseShop
    {
        [Inject]
        public IInAppModifierProvider InAppModifierProvider { private get; set; }

        public override string Id => OneTimeOffer;

        protected override void FillItems(ShopSaveModel saveModel)
        {
            base.FillItems(saveModel);

            foreach (var shopItem in DataTables.BankConfig)
            {
                Items.Add(BankShopItem.Parse(shopItem, IapStore, InAppModifierProvider));
            }
        }
    }
}
