/*
 * Keeps a pool of list item views made from itemPrefab and exposes the first N of them as items,
 * with a single selection. UpdateItemsCount adds to the pool when needed and never destroys items;
 * it only hides the surplus. A click on an item comes back through OnItemClick to SetSelectedItem
 * with needUpdate set, so clicks fire OnItemSelected_Callback while code-driven selection stays
 * silent by default.
 */
using System.Linq;

using JetBrains.Annotations;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.View.UI.Shop;

using UnityEngine;

namespace GalraLio.MyGym.View.UI.Base
{
    public abstract class UIBaseViewList<T> : UIBaseView
        where T : UIBaseViewListItem
    {
        [HideInInspector]
        public System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
        /// <summary>Parent of the item instances; views holding several lists set it on each of them.</summary>
        public Transform itemsRoot { get; set; }
        private System.Collections.Generic.List<T> itemsAll = new System.Collections.Generic.List<T>();

        public T selectedItem { get; private set; }
        public GameObject itemPrefab;

        public delegate void OnItemSelectedDelegate(T item);

        [HideInInspector]
        public OnItemSelectedDelegate OnItemSelected_Callback;

        /// <summary>
        /// Marks the item (null: none) as selected; OnItemSelected_Callback runs only when
        /// needUpdate is true, so the default is a silent selection change.
        /// </summary>
        public void SetSelectedItem(T item, bool needUpdate = false)
        {
            selectedItem = item;
            UpdateSelection(needUpdate);
        }
        public void UpdateItemsCount(int count)
        {
            // When the count is unchanged, the active items are left exactly as they are.
            if (items.Count == count)
                return;

            // New items are created only when the pool must grow. A pool of 5 asked for 3 creates
            // nothing, hides all 5, then shows and lists the first 3.
            if (itemsAll.Count < count)
            {
                int delta = count - itemsAll.Count;
                for (int i = 0; i < delta; i++)
                {
                    CreateNewItem();
                }
            }

            items.Clear();
            foreach (var item in itemsAll)
            {
                item.gameObject.SetActive(false);
            }

            for (int i = 0; i < count; i++)
            {
                var item = itemsAll[i];
                item.gameObject.SetActive(true);
                items.Add(itemsAll[i]);
            }
        }

        protected virtual T CreateNewItem()
        {
            // Each item is named by its pool position, so the fourth item is item_3; its click
            // callback is wired once, at creation.
            var newItem = InstantiatePrefab<T>(itemPrefab, itemsRoot, "item_" + itemsAll.Count);
            newItem.OnClickCallback = OnItemClick;
            newItem.selected = false;
            itemsAll.Add(newItem);
            return newItem;
        }

        private void OnItemClick(UIBaseViewListItem item)
        {
            SetSelectedItem(item as T, true);
        }

        protected void UpdateSelection(bool needUpdate)
        {
            // Only items in the active list are updated, so hidden pool items keep their last
            // selected flag.
            SetSelected(selectedItem);
            if (needUpdate)
            {
                OnItemSelectionUpdate();
            }
        }

        protected virtual void OnItemSelectionUpdate()
        {
            if (OnItemSelected_Callback != null)
            {
                OnItemSelected_Callback(selectedItem);
            }
        }

        private void SetSelected(UIBaseViewListItem item)
        {
            foreach (var it in items)
            {
                it.selected = (it == item);
            }
        }

        public T GetItemByIndex(int index)
        {
            // Searches the whole pool, hidden items included, by each item's idx rather than by
            // list position; returns null when nothing matches.
            return itemsAll.FirstOrDefault(item => item.idx == index);
        }
    }
}
