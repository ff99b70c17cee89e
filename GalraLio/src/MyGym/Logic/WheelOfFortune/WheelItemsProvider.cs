/*
 * Produces the wheel's item list. Each row of the data-table config is turned into an item by the
 * factory, then the registered modifiers run in order. The result is padded with default items or
 * truncated so it always holds exactly 12 entries. If any modifier throws, the list as it was
 * before modifying is used instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelItemsProvider : IWheelItemsProvider
    {
        /// <summary>
        /// Exact number of items GetItems returns.
        /// </summary>
        private const int WheelItemsCount = 12;

        /// <summary>
        /// Applied in registration order, each receiving the previous modifier's output.
        /// </summary>
        private readonly List<IWheelItemsModifier> modifiers = new List<IWheelItemsModifier>();

        [Inject]
        public WheelItemsFactory WheelItemsFactory { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        [Inject] 
        public IInjectionBinder Binder { get; set; }

        public List<WheelItem> GetItems()
        {
            var prepared = PrepareItems();
            prepared = TryToModifyItems(prepared);
            
            if (prepared.Count < WheelItemsCount)
            {
                // Example: 9 prepared items get 3 default items appended; each is a separate
                // instance because DefaultItem builds a new one on every read.
                prepared.AddRange(
                    Enumerable.Range(0, WheelItemsCount - prepared.Count)
                        .Select(i => WheelItemsFactory.DefaultItem).ToList());
            }

            if (prepared.Count > WheelItemsCount)
            {
                // Extra items beyond 12 are dropped from the end.
                prepared = prepared.Take(WheelItemsCount).ToList();
            }

            return prepared;
        }

        public void RegisterWheelItemsModifier(IWheelItemsModifier modifier)
        {
            this.modifiers.Add(modifier);
        }

        private List<WheelItem> PrepareItems()
        {
            var items = new List<WheelItem>();
            foreach (var config in this.DataTables.WheelOfFortuneConfig.Items)
            {
                items.Add(this.WheelItemsFactory.CreateItem(config));
            }

            return items;
        }

        private List<WheelItem> TryToModifyItems(List<WheelItem> items)
        {
            // A shallow copy of the list is kept so a failing modifier can be rolled back; the
            // items themselves are shared with the copy.
            var defaultItems = items.ToList();
            try
            {
                foreach (var modifier in this.modifiers)
                {
                    // Injected before each use, so modifiers can be registered before their
                    // dependencies are bound.
                    Binder.injector.Inject(modifier);
                    items = modifier.Modify(items);
                }

                return items;
            }
            catch (Exception e)
            {
                Debug.LogError($"Error while trying to modify WoF items, returning deault: {e}");
                return defaultItems;
            }
        }
    }
}
