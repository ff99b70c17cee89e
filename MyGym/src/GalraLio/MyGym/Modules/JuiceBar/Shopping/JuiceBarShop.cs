/*
 * Exposes a shop with the Id JuiceCafe whose items are the juice bar config's floor offers, each
 * prepared as a floor shop item.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Modules.Xmas;

namespace GalraLio.MyGym.Modules.JuiceBar.Shopping
{
    public class JuiceBarShop: Shop
    {
        [Inject]
        public JuiceBarConfig Config { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        public override string Id => "JuiceCafe";

        /// <summary>
        /// The balance data's equipment multiplier is divided by ten, so a multiplier of 5 gives a
        /// sell coefficient of 0.5.
        /// </summary>
        public override float SellCoefficient => DataTables.balanceData.Equipment.sellMultiplier / 10f;

        protected override void FillItems(ShopSaveModel saveModel)
        {
            Items.AddRange(Config.FloorsShop.Select(InteriorShopItem.Prepare<FloorShopItem>));
        }
    }
}
