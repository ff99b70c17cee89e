/*
 * Builds the default shop's item list from the static data tables and the saved shop state.
 * FillItems adds items in a fixed order: equipment, decor, interiors, sport equipment, sport
 * resources, special offers, then twelve bank entries. Interiors already purchased in the save are
 * restored first. A catalogue interior is added only when no restored item shares its Id, so each
 * interior appears once. The injected properties must be set before FillItems runs, since it reads
 * the offers provider, the in-app store and the data tables through them.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Data.Fields;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class DefaultShop : Shop
    {
        [Inject]
        public ISpecialOffersProvider SpecialOffersProvider { get; set; }
        [Inject]
        public Core.IAP.IInAppStore InAppStore { get; set; }
        [Inject]
        public DataTables DataTables { get; set; }
        
        public override string Id
        {
            get { return Default; }
        }

        public override float SellCoefficient
        {
            // Read from balance data on every access rather than cached in the shop.
            get { return DataTables.balanceData.Equipment.sellMultiplier; }
        }
        
        protected override void FillItems(ShopSaveModel saveModel)
        {
            var ds = DataTables.instance;
            
            Items.AddRange(
                ds.shopEquip.Select(EquipShopItem.Prepare)
            );
            
            Items.AddRange(
                ds.shopDecor.Select(DecorShopItem.Prepare)
            );

            var purchasedPaints = new System.Collections.Generic.List<InteriorShopItem>();

            // A null save model, or one with no purchased paints, yields no restored interiors,
            // and every catalogue interior is then added below.
            var paintsIds = saveModel?.PurchasedPaints ?? new System.Collections.Generic.List<int>();

            foreach (var purchasedPaint in paintsIds)
            {
                // A paint id with no matching interior config is skipped rather than failing the
                // whole fill.
                var purchasedInterior = DataTables.Interiors.FirstOrDefault(config => config.Id == purchasedPaint);

                if (purchasedInterior == null)
                {
                    continue;
                }

                purchasedPaints.Add(InteriorShopItem.Restore(purchasedInterior));
            }
            
            Items.AddRange(purchasedPaints);

            var interiorItems = ds.shopInterior.Select(InteriorShopItem.Prepare);

            foreach (var interiorItem in interiorItems)
            {
                // Example: with purchased ids 0 and 7 and catalogue interiors 0, 3 and 7, items 0
                // and 7 were restored above, so only 3 is added here.
                if (purchasedPaints.All(item => item.Id != interiorItem.Id))
                {
                    Items.Add(interiorItem);
                }
            }
            
            var sportEquipment = ds.sportEquipment.Select(data => SportEquipShopItem.Prepare(data)).ToList();
            
            var sportResources = ds.sportResources.Select(data => SportResourceShopItem.Prepare(data)).ToList();
            foreach (var soicData in sportEquipment)
            {
                Items.Add(soicData);
            }

            foreach (var sriData in sportResources)
            {
                Items.Add(sriData);
            }
            
            Items.AddRange(
            SpecialOffersProvider.ShopItems
            );
            
            var bankSetup = ds.bankShop;
            int i = 0;
            // Takes exactly the first twelve bank entries, so bankShop needs at least twelve. The
            // third argument is true for indices 0 to 5 and false for 6 to 11.
            while (i < 12)
            {
                Items.Add(BankShopItem.Parse(bankSetup[i], i, i <= 5, InAppStore));
                i++;
            }
        }
    }
}
