/*
 * A shop with the id "Xmas", filled from the Xmas config's decor list and then its interior list.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Addons.Xmas.Shop
{
    public class XmasShop : GalraLio.MyGym.Logic.Shop.Facade.Shop
    {
        [Inject] public XmasConfig Config { get; set; }

        [Inject] public DataTables DataTables { get; set; }

        public override string Id => "Xmas";

        /// <summary>
        /// For example, a sellMultiplier of 5 gives a coefficient of 0.5.
        /// </summary>
        public override float SellCoefficient => DataTables.balanceData.Equipment.sellMultiplier / 10f;

        protected override void FillItems(ShopSaveModel saveModel)
        {
            // Decor items are added before interior items, so they come first in Items.
            Items.AddRange(Config.DecorShop.Select(DecorShopItem.Prepare));
            Items.AddRange(Config.InteriorShop.Select(InteriorShopItem.Prepare));
        }
    }
}
