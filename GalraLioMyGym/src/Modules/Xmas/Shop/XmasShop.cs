/*
 * Xmas shop whose items are the decor shop entries of the Xmas config.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Modules.Xmas.Shop
{
    public class XmasShop : GalraLio.MyGym.Logic.Shop.Facade.Shop
    {
        [Inject]
        public XmasConfig Config { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        /// <summary>
        /// Uses the config's Xmas constant as its id.
        /// </summary>
        public override string Id => XmasConfig.Xmas;

        /// <summary>
        /// A tenth of the equipment sell multiplier; for example, 5 gives 0.5.
        /// </summary>
        public override float SellCoefficient => DataTables.balanceData.Equipment.sellMultiplier / 10f;

        protected override void FillItems(ShopSaveModel saveModel)
        {
            Items.AddRange(Config.DecorShop.Select(DecorShopItem.Prepare));
        }
    }
}
