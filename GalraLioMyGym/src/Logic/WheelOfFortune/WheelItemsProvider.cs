/*
 * Produces exactly twelve wheel slots. It builds one item per configured entry through the factory
 * and then passes the list through every registered modifier in registration order. Finally it
 * pads the list with coin defaults or truncates it to twelve. If a modifier throws, the unmodified
 * list is used instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using strange.extensions.injector.api;
using UnityEngine;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelItemsProvider : IWheelItemsProvider
    {
        [Inject] public WheelItemsFactory WheelItemsFactory { get; set; }
        [Inject] public DataTables DataTables { get; set; }
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public WheelOfFortuneConfig Config { get; set; }
        
        /// <summary>
        /// Number of slots the wheel always receives. Shorter lists are padded and longer ones cut
        /// to this size.
        /// </summary>
        private const int WheelItemsCount = 12;
        private readonly List<IWheelItemsModifier> modifiers = new List<IWheelItemsModifier>();

        public List<WheelItem> GetItems()
        {
            // Modifiers run before the count adjustment, so the padding and truncation also apply
            // to whatever the modifiers return.
            var wheelItems = PrepareItems();
            wheelItems = TryToModifyItems(wheelItems);
            // Check if number of items getting weights collection is correct
            if (wheelItems.Count < WheelItemsCount)
                wheelItems.AddRange(
                    Enumerable.Range(0, WheelItemsCount - wheelItems.Count).Select(i => WheelItemsFactory.DefaultItem)
                        .ToList()
                );

            // Extra items beyond twelve are dropped from the end, so the earliest config entries
            // or modifier output take precedence.
            if(wheelItems.Count > WheelItemsCount)
                wheelItems = wheelItems.Take(WheelItemsCount).ToList();
            
            return wheelItems;
        }

        public void RegisterWheelItemsModifier(IWheelItemsModifier modifier)
        {
            // Modifiers accumulate and are never removed, and the same instance added twice runs
            // twice.
            modifiers.Add(modifier);
        }

        private List<WheelItem> PrepareItems()
        {
            var wheelItems = new List<WheelItem>();
            
            foreach (var item in Config.General.Items)
            {
                wheelItems.Add(WheelItemsFactory.CreateItem(item));
            }

            return wheelItems;
        }

        private List<WheelItem> TryToModifyItems(List<WheelItem> items)
        {
            // This snapshot of the list lets a failed modifier chain fall back to the pre-modifier
            // items. The WheelItem objects themselves are shared, so changes a modifier makes to
            // them are not undone.
            var wheelItems = items.ToList();
            try
            {
                foreach (var modifier in modifiers)
                {
                    // Modifiers are injected at each use rather than at registration.
                    Binder.injector.Inject(modifier);
                    // Each modifier receives the previous modifier's output, so they chain.
                    items = modifier.Modify(items);
                }

                return items;
            }
            catch (Exception e)
            {
                Debug.LogError($"Error while trying to modify WoF items, returning deault: {e}");
                return wheelItems;
            }
        }
    }
}
