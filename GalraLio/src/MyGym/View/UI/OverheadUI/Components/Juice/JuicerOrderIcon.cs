/*
 * Overhead juicer-order icon that builds four item slots and a hidden copy of their container,
 * which serves as the drag visual. Awake clones the single "item" child into slots 1 to 3. It then
 * clones the whole slot container under its grandparent, disables the copy's drag handler and
 * background image, and hands the copy to both the drag and drop handlers. OnDragBegin hides the
 * real slots, turns the drop handler on and, at the end of the frame, tweens the copied items
 * together. OnDragEnd shows the first itemsCount slots again and turns the drop handler off.
 */
namespace GalraLio.MyGym.View.UI.OverheadUI.Components.Juice
{
    using System;
    using System.Collections;
    using GalraLio.MyGym.Data;
    using GalraLio.MyGym.Presentation;
    using GalraLio.MyGym.View.UI.Base;
    using GalraLio.MyGym.View.UI.Juice;
    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Juicer Order Icon")]
    [DisallowMultipleComponent]
    public class JuicerOrderIcon : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Reassigned by each Awake, so it points at the most recently awakened icon.
        /// </summary>
        public static JuicerOrderIcon instance { get; private set; }
        [HideInInspector] public Action OnKickRequest
        {
            set { genericView.SetButtonCallback("btnKick", value); }
        }
        public bool arrowOn { set { genericView.SetActive("arrow", value); } }

        [Serializable] public class Holder : OverheadIconInstanceHolder<JuicerOrderIcon>
        {
            public Holder() { }

            public Holder(JuicerOrderIcon prefab, MonoBehaviour owner = null,
                bool persistent = false) : base(prefab, owner, persistent)
            {
            }
        }

        [HideInInspector] public JuicerOrderIconItem[] itemsCopy;

        /// <summary>
        /// Fixed at four slots; Awake fills every index.
        /// </summary>
        [HideInInspector] public JuicerOrderIconItem[] items = new JuicerOrderIconItem[4];
        [HideInInspector] public GameObject dragObj;

        [HideInInspector] public JuiceDropHandler dropHandler;
        [HideInInspector] public JuiceOrderDragHandler dragHandler;

        [HideInInspector] public Text rewardCoins;
        [HideInInspector] public Text rewardExp;

        public float compressionTime = 0.3f;

        private void Awake()
        {
            instance = this;
            dropHandler = GetComponentInChildren<JuiceDropHandler>();
            var item = genericView.GetComponent<JuicerOrderIconItem>("item");
            items[0] = item;
            // Slot 0 is the existing item; the three clones share its parent, so all four slots
            // are siblings in one container.
            for (int i = 1; i < 4; i++)
            {
                var newItem = Instantiate(item, item.transform.parent);
                items[i] = newItem.GetComponent<JuicerOrderIconItem>();
            }
            rewardCoins = genericView.GetComponent<Text>("juiceRewardCoins");
            rewardExp = genericView.GetComponent<Text>("juiceRewardExp");
            dragHandler = GetComponentInChildren<JuiceOrderDragHandler>();
            // Cloned after the loop, so the copy already contains all four items, and itemsCopy
            // lists those copies.
            dragObj = Instantiate(item.transform.parent, item.transform.parent.parent).gameObject;
            // The copy must not start drags of its own while it is being dragged.
            dragObj.GetComponentInChildren<JuiceOrderDragHandler>().enabled = false;
            itemsCopy = dragObj.GetComponentsInChildren<JuicerOrderIconItem>();
            dragObj.GetComponent<Image>().enabled = false;
            dragObj.SetActive(false);
            dragHandler.objectToDrag = dragObj;
            dropHandler.objectToDrag = dragObj;
        }

        public void OnDragBegin()
        {
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }

            dropHandler.isOn = true;

            // The tween runs in a coroutine so it starts only once the current frame has ended.
            StartCoroutine(OnDragStartNextFrame());
        }

        IEnumerator OnDragStartNextFrame()
        {
            yield return new WaitForEndOfFrame();
            
            foreach (var item in itemsCopy)
            {
                // Each copied item moves to local position zero over compressionTime seconds,
                // which stacks the copies onto one point.
                LeanTween.moveLocal(item.gameObject, new Vector3(0f, 0f, 0f), compressionTime);
            }
        }

        public void OnDragEnd(int itemsCount)
        {
            // itemsCount must not exceed four, the length of items; slots past itemsCount stay
            // hidden.
            for (int i = 0; i < itemsCount; i++)
            {
                items[i].gameObject.SetActive(true);
            }
            dropHandler.isOn = false;
        }
    }
}
