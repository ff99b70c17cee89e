/*
 * Shows a row of item images, one image per unit of stored items. Assigning items sums the counts
 * and grows a pool of BarJuiceCloudViewItem clones made from the "item" template. It then toggles
 * each image's visibility by index, assigns sprites in list order and lays the shown images out
 * horizontally. Awake must run before anything else, because it registers the template as
 * images[0] and every later method reads images[0]. The static instance refers to whichever view
 * awoke last.
 */
using System.Collections.Generic;
using GalraLio.MyGym.View.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Bar Juice Cloud View")]
    [DisallowMultipleComponent]
    public class BarJuiceCloudView : UIGenericMonoBehaviour
    {
		/// <summary>
		/// Serializable holder that binds this view type to OverheadIconInstanceHolder. Both
		/// constructors only pass their arguments to the base class.
		/// </summary>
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


        /// <summary>
        /// Assigned in Awake, so with several views it holds the last one to wake.
        /// </summary>
        public static BarJuiceCloudView instance { get; private set; }

        public Button                       btn;
        /// <summary>
        /// Index 0 is the template child found by name "item", and later entries are its clones.
        /// The pool never shrinks: surplus images are only hidden.
        /// </summary>
        private List<BarJuiceCloudViewItem> images    = new List<BarJuiceCloudViewItem>();
        /// <summary>
        /// Image count from the previous SetItems call. It decides whether idle animations restart
        /// and caps how many images are laid out.
        /// </summary>
        private int                         prevItemsCount = 0;

        public List<StorageItemInfo> items {
            set
            {
                SetItems(value);
            }
        }

        public float hideAnimTime
        {
            get
            {
                // Duration of the first image's hide tween, which needs Awake to have filled
                // images.
                return images[0].hideTime;
            }
        }

        void Awake()
        {
            instance = this;

            btn = GetComponentInChildren<Button>();

            var image = genericView.GetComponent<BarJuiceCloudViewItem>("item");
            images.Add(image);
        }

        /// <summary>
        /// Images are filled in list order, one per unit of count. For counts 2 and 1 the total is
        /// 3, so images 0 and 1 get the first sprite and image 2 gets the second.
        /// </summary>
        private void SetItems(List<StorageItemInfo> itemsInfo)
        {
            // подсчитать количество
            int itemsCount = 0;
            foreach (var itemInfo in itemsInfo)
                itemsCount += itemInfo.count;

            // создать и уничтожить необходимое количество изображений
            SetItemsCount(itemsCount);

            // расставить изображения
            int imageIndex = 0;
            for (int i = 0; i < itemsInfo.Count; i++)
            {
                for (int j = 0; j < itemsInfo[i].count; j++)
                {
                    images[imageIndex].sprite = itemsInfo[i].sprite;
                    imageIndex++;
                }
            }
        }

		public void OnAnimComplete()
        {
			Debug.LogError("OnAnimComplete");
		}
        private void SetItemsCount(int count)
        {
            // True only when the count changed. Then every shown image restarts its idle tween, so
            // the staggered delays below stay in step with each other.
            bool firstActivating = prevItemsCount != count;
            // Создать кол-во изображений равное или большее count
            while (images.Count < count)
                AddNewItem();

            // Активировать необходимые изображения
            for (int i = 0; i < images.Count; i++)
            {
                // Staggers the idle tween starts by half a second per index, so image 2 starts one
                // second after image 0.
                images[i].idleTweenDelay = i * 0.5f;
                images[i].visibility     = (i < count);
                if(firstActivating && i < count)
                    images[i].ResetIdleAnimation();
            }
            // Их позиционирование
            prevItemsCount = count;
            UpdatePositions();
        }

        /// <summary>
        /// Clones the template under the same parent and activates it. The new image is named
        /// "item" plus its index in the pool.
        /// </summary>
        private void AddNewItem()
        {
            var baseRect = ((RectTransform)transform).rect;
            var template = images[0].gameObject;
            var newItem  = Instantiate(template, template.transform.parent);
            newItem.SetActive(true);
            newItem.name = "item" + images.Count;
            var item    = newItem.GetComponent<BarJuiceCloudViewItem>();
            images.Add(item);
        }

        private void UpdatePositions()
        {
            var baseRect = ((RectTransform)transform).rect;
            var firstItemRect = images[0].rect;
            int itemsCount = 0;
            // Items still running their hide tween are still active, so the count is capped at
            // the number of items shown.
            foreach (BarJuiceCloudViewItem item in images)
            {
                if(item.gameObject.activeSelf) itemsCount++;
            }
            itemsCount = Mathf.Min(itemsCount, prevItemsCount);
            // Равномерное распределение
            for (int i = 0; i < itemsCount; i++)
            {
                // Images step by half an image width, starting left of the origin. With width 100
                // and 3 images, x = i*50 - 75, which gives -75, -25 and 25.
                var x = i * firstItemRect.width / 2f - firstItemRect.width / 2f * itemsCount / 2f;
                var y = 0;
                var z = 0;
                images[i].transform.localPosition = new Vector3(x, y, z);
            }
        }
    }
}
