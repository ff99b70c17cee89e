/*
 * Base for item shops. A subclass fills the item list from a save model in FillItems, and Prepare
 * then runs dependency injection on each item. For that reason Prepare needs the Binder to be
 * injected first, and items are usable only after Prepare.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop
{
    public abstract class Shop
    {
        public const string Default = "Default";

        public abstract string Id { get; }

        public abstract float SellCoefficient { get; }
        protected List<ShopItem> Items = new List<ShopItem>();

        protected Shop()
        {
        }

        [Inject]
        public IInjectionBinder Binder { get; set; }

        /// <summary>
        /// Returns a new list, in the original order, of the items of type T or a subtype. Changing
        /// it does not change the shop's own list.
        /// </summary>
        public List<T> GetItems<T>() where T : ShopItem
        {
            return Items.OfType<T>().ToList();
        }

        public void Prepare(ShopSaveModel saveModel)
        {
            FillItems(saveModel);

            foreach (var shopItem in Items)
            {
                Binder.injector.Inject(shopItem);
            }
        }

        protected abstract void FillItems(ShopSaveModel saveModel);
    }
}
