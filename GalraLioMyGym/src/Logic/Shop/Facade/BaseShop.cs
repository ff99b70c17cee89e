/*
 * Fills a shop's item list from the game data tables and the saved purchase state. Equipment,
 * decor, floors, walls, sport equipment, sport resources and then special offers are added in that
 * order. For floors and walls, purchased entries restored from the save take the place of the
 * matching config entries.
 */
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Base shop class features items populating from default game configs and save
    /// </summary>
    public abstract class BaseShop : Shop
    {
        [Inject]
        public IOffersProvider SpecialOffersProvider { private get; set; }

        [Inject]
        public IResourcesProvider ResourcesProvider { private get; set; }

        [Inject]
        public IIapStore IapStore { protected get; set; }

        [Inject]
        public DataTables DataTables { protected get; set; }

        /// <summary>
        /// The selling income multiplier comes from the equipment balance data, so every shop
        /// derived from this class shares one value.
        /// </summary>
        public override float SellCoefficient => DataTables.balanceData.Equipment.sellMultiplier;

        protected override void FillItems(ShopSaveModel saveModel)
        {
            //Shop items
            Items.AddRange(DataTables.shopEquip.Select(EquipShopItem.Prepare));
            Items.AddRange(DataTables.shopDecor.Select(DecorShopItem.Prepare));

            // A purchased floor or wall id is restored only if the resources provider still has
            // that asset; otherwise it is dropped.
            Prepare<FloorShopItem>(saveModel?.PurchasedFloors, DataTables.FloorShop, id => ResourcesProvider.FloorExists(id));
            Prepare<WallShopItem>(saveModel?.PurchasedWalls, DataTables.WallShop, id => ResourcesProvider.WallExists(id));

            Items.AddRange(DataTables.sportEquipment.Select(SportEquipShopItem.Prepare));
            Items.AddRange(DataTables.sportResources.Select(SportResourceShopItem.Prepare));
            Items.AddRange(SpecialOffersProvider.ShopItems);
        }

        /// <summary>
        /// Restores the purchased ids that pass the existence check and adds them first. It then
        /// adds each config item whose Id matches no restored item. A null purchase list counts as
        /// empty. For example, purchases 3 and 9 with only 3 existing, and configs 1, 3 and 5, give
        /// restored 3 and then configs 1 and 5.
        /// </summary>
        private void Prepare<T>(List<int> purchased, InteriorShopConfig[] shop, System.Func<int, bool> existenceCheck)
            where T :InteriorShopItem, new()
        {
            var restored = new List<InteriorShopItem>();
            purchased = purchased ?? new List<int>();

            foreach (var itemId in purchased)
            {
                if (existenceCheck(itemId))
                    restored.Add(InteriorShopItem.Restore<T>(itemId));
            }

            Items.AddRange(restored);
            var loaded = shop.Select(InteriorShopItem.Prepare<T>);

            foreach (var interiorShopItem in loaded)
            {
                if (restored.All(item => item.Id != interiorShopItem.Id))
                    Items.Add(interiorShopItem);
            }
        }
    }
}
