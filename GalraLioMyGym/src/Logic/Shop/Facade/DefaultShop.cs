/*
 * Builds the default shop as the base item set plus one bank item parsed from each BankConfig
 * entry with the IAP store.
 */
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Represents default game shop
    /// </summary>
    public sealed class DefaultShop : BaseShop
    {
        public override string Id => Default;

        protected override void FillItems(ShopSaveModel saveModel)
        {
            base.FillItems(saveModel);

            foreach (var shopItem in DataTables.BankConfig)
            {
                Items.Add(BankShopItem.Parse(shopItem, IapStore));
            }
        }
    }
}
