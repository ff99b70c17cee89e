/*
 * Overhead cloud above the juice bar that shows one icon for each unit of the given items. Setting
 * items sums their counts and grows an icon pool by cloning the first icon as needed. It then
 * shows exactly that many icons with staggered idle animations, assigns sprites in list order, and
 * lays the visible icons out in a horizontal row. Awake registers the component as a static
 * instance and sets up the template icon every other method depends on.
 */
using System.Collections.Generic;
using GalraLio.MyGym.View.Data;
using UnityEngine;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Bar Juice Cloud View")]
    [DisallowMultipleComponent]
    public class BarJuiceCloudView : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Overwritten by each Awake, so with several clouds it refers to the last one woken.
        /// </summary>
        public static BarJuiceCloudView instance { get; private set; }
        
        public Button btn;
        /// <summary>
        /// Write-only. Assigning a list rebuilds the display, and the list itself is not kept.
        /// </summary>
        public List<StorageItemInfo> items { set { SetItems(value); } }

        /// <summary>
        /// Relies on Awake having added the template icon at index 0.
        /// </summary>
        public float hideAnimTime { get { return images[0].hideTime; } }
        
        [System.Serializable]
        public class Holder : OverheadIconInstanceHolder<BarJuiceCloudView>
        {
            public Holder()
            {
            }

            public Holder(BarJuiceCloudView prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent)
            {
            }
        }

        private void Awake()
        {
            instance = this;
            btn = GetComponentInChildren<Button>();
            // The child named "item" becomes index 0. AddNewItem clones it and UpdatePositions
            // takes its width.
            BarJuiceCloudViewItem item = genericView.GetComponent<BarJuiceCloudViewItem>("item");
            images.Add(item);
        }

        private List<BarJuiceCloudViewItem> images = new List<BarJuiceCloudViewItem>();

        /// <summary>
        /// Example: items with counts 2 and 1 give three icons. Slots 0 and 1 get the first item's
        /// sprite and slot 2 gets the second's. SetItemsCount runs first so the pool is large
        /// enough before it is indexed.
        /// </summary>
        private void SetItems(List<StorageItemInfo> itemsInfo)
        {
            int count = 0;
            foreach (var i in itemsInfo)
            {
                count += i.count;
            }
            SetItemsCount(count);

            int itemIndex = 0;
            for (int info = 0; info < itemsInfo.Count; info++)
            {
                for (int multiplier = 0; multiplier < itemsInfo[info].count; multiplier++)
                {
                    images[itemIndex].sprite = itemsInfo[info].sprite;
                    itemIndex++;
                }
            }
        }

        public void OnAnimComplete()
        {
            Debug.LogError("OnAnimComplete");
        }

        /// <summary>
        /// The total from the previous call. Idle animations restart only when the total changes,
        /// and the layout is capped at this value.
        /// </summary>
        int prevItemsCount;
        private void SetItemsCount(int count)
        {
            bool changed = prevItemsCount != count;

            // The pool only grows. Surplus icons are hidden, not destroyed.
            while (images.Count<count)
            {
                AddNewItem();
            }
            
            for (int i = 0; i < images.Count; i++)
            {
                // Icon i begins its idle loop 0.5 s after icon i-1. Example: the third icon starts
                // after 1.0 s.
                images[i].idleTweenDelay = i * 0.5f;
                images[i].visibility = i<count;
                if(changed && i < count)
                    images[i].ResetIdleAnimation();
            }
            prevItemsCount = count;

            UpdatePositions();
        }

        private void AddNewItem()
        {
            var thisSize =((RectTransform)transform).rect;
            var template = images[0].gameObject;
            var newItem = Instantiate(template,template.transform.parent);
            // Clones start active. The visibility loop in SetItemsCount then decides which ones
            // show.
            newItem.SetActive(true);
            newItem.name = "item" + images.Count;
            var item = newItem.GetComponent<BarJuiceCloudViewItem>();
            images.Add(item);
        }

        /// <summary>
        /// Counts active icons and caps the count at prevItemsCount. Because SetItemsCount makes
        /// the leading indices visible, the first itemsToShow icons are the ones placed.
        /// </summary>
        private void UpdatePositions()
        {
            var thisRect = ((RectTransform)transform).rect;
            var firstItemRect = images[0].rect;

            int itemsToShow = 0;
            foreach (var item in images)
            {
                if (item.gameObject.activeSelf)
                    itemsToShow++;
            }
            itemsToShow = Mathf.Min(itemsToShow, prevItemsCount);

            for (int i = 0; i < itemsToShow; i++)
            {
                // Icons are spaced half an icon width apart, and the row is shifted left by a
                // quarter width per icon. Example: width 100 with 3 icons gives an offset of 75
                // and x positions -75, -25 and 25.
                float posX = i * firstItemRect.width / 2 - firstItemRect.width / 2 * itemsToShow / 2;
                int posY = 0;
                images[i].transform.localPosition = new Vector3(posX, posY, 0);
            }
        }
    }
}
