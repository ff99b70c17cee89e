using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Represents base shop by which it built. Contains full list of available items.
    /// Each shop is unique and can has its own items list.
    /// Can be user for shops tracking.
    /// </summary>
    public abstract class Shop
    {
        public const string Default = nameof(Default);
        public const string OneTimeOffer = nameof(OneTimeOffer);

        /// <summary>
        /// Shop unique id
        /// </summary>
        public abstract string Id { get; }

        /// <summary>
        /// Coefficient using in equipment selling. Defines income from selling
        /// </summary>
        public abstract float SellCoefficient { get; }

        /// <summary>
        /// Filled by FillItems during Prepare; calling Prepare twice adds every item a second time.
        /// </summary>
        protected List<ShopItem> Items = new List<ShopItem>();

        [Inject]
        public IInjectionBinder Binder { get; set; }
        
        /// <summary>
        /// Get full list of items in shop
        /// </summary>
        /// <typeparam name="T">Item type. Should be inherited from ShopItem</typeparam>
        /// <returns>List with items</returns>
        public List<T> GetItems<T>() where T :ShopItem
        {
            // Returns a new list each time, so changing it leaves the shop's own items unchanged.
            return Items.OfType<T>().ToList();
        }

        /// <summary>
        /// Replace saved shop state with directly in memory
        /// </summary>
        /// <param name="saveModel">Saved shop state</param>
        public void Prepare(ShopSaveModel saveModel)
        {
            // Items must be filled before injection, because the loop below injects only what is
            // already in Items.
            FillItems(saveModel);
            foreach (var item in Items)
            {
                // Injects each item with false passed as the second argument.
                Binder.injector.Inject(item, false);
            }
        }

        /// <summary>
        /// Add shop items from config or saved state
        /// </summary>
        /// <param name="saveModel"></param>
        protected abstract void FillItems(ShopSaveModel saveModel);
    }
}
