/*
 * Shop window holding a category screen, item lists and two bank panels, with one shown at a time
 * through IsolateSubView. Awake wires the close button, looks up the sub-views and clones the item
 * list into five lists, one per category. SwitchTo then selects the active list and retargets
 * scrolling to it. Content and reactions are supplied from outside through callback fields and
 * setter-only properties. The first Update sizes the grid cells from the screen aspect, and each
 * frame after that calls the live-update callback if one is set.
 */
using UnityEngine;
using UnityEngine.UI;

using View.UI.Base;

namespace View.UI
{
    public class ShopUltimateView : UIBaseView
    {
        /// <summary>
        /// Called on every Update while it is non-null.
        /// </summary>
        [HideInInspector]public OnLiveUpdate_Delegate OnLiveUpdate_Callback;
        [HideInInspector]public System.Action OnShowBankCoins_Callback;
        [HideInInspector]public System.Action OnShowBankBucks_Callback;
        [HideInInspector]public System.Action<Data.UltimateShopItemType> ShowCategory_Callback;

        public UnityEngine.Events.UnityEvent onItemsShow = new UnityEngine.Events.UnityEvent();

        public UIGenericView categoriesView { get; private set; }
        public UIGenericView itemsView { get; private set; }
        public ShopUltimateBankView bankCoinsView { get; private set; }
        public ShopUltimateBankView bankBucksView { get; private set; }
        /// <summary>
        /// Always the currently selected list. It starts as the template from the scene and is
        /// reassigned by SwitchTo.
        /// </summary>
        public ShopUltimateViewList list { get; private set; }

        private ScrollRect scrollRect;
        /// <summary>
        /// Filled in Awake with five lists, in the index order that SwitchTo expects.
        /// </summary>
        private readonly System.Collections.Generic.List<ShopUltimateViewList> lists = new System.Collections.Generic.List<ShopUltimateViewList>();

        #region Public Properties
        /// <summary>
        /// Setter-only properties that write straight to named elements of the generic view;
        /// nothing is stored here.
        /// </summary>
        public int coins { set { genericView.SetText("txtCoins", value.ToString()); } }
        public int bucks { set { genericView.SetText("txtBucks", value.ToString()); } }

        public System.Action OnAddCoins { set { genericView.SetButtonCallback("btnAddCoins", value); } }
        public System.Action OnAddFitBucks { set { genericView.SetButtonCallback("btnAddBucks", value); } }

        /// <summary>
        /// The getter is private and used only by HideByUserClick to decide between going back and
        /// closing.
        /// </summary>
        public bool btnBackOn { private get { return genericView.GetTransform("btnBack", false).gameObject.activeSelf; } set { genericView.SetActive("btnBack", value); } }

        public System.Action btnBackCallback { set { genericView.SetButtonCallback("btnBack", value); } }

        public bool lockSportFeatures { set { LockSportFeatures(value); } }
        public bool lockDecors { set { LockDecors(value); } }
        public int lockDecorsLevel { set { categoriesView.SetText("txtUnlockDecorLevel", value.ToString()); } }

        public bool newEquipOn { set { categoriesView.SetActive("newEquip", value); } }
        public bool newDecorOn { set { categoriesView.SetActive("newDecor", value); } }
        public bool newInteriorOn { set { categoriesView.SetActive("newInterior", value); } }
        public bool newSportEquipOn { set { categoriesView.SetActive("newSportEquip", value); } }
        public bool newSportResOn { set { categoriesView.SetActive("newSportRes", value); } }

        public bool isItemsVisible { get { return itemsView.gameObject.activeSelf; } }
        /// <summary>
        /// Ensures that UpdateConstraints runs only on the first Update.
        /// </summary>
        private bool firstUpdate = true;

        #endregion Public Properties

        #region UIBaseView methods

        private void Awake()
        {
            // The close button bypasses the overridden HideByUserClick, so it always hides the
            // window, even when the back button is shown.
            genericView.SetButtonCallback("btnClose", HideImmediatelyByUserClick);

            itemsView = genericView.GetSubView("items");

            categoriesView = genericView.GetSubView("categories");

            bankCoinsView = genericView.GetComponent<ShopUltimateBankView>("bankCoins");
            bankBucksView = genericView.GetComponent<ShopUltimateBankView>("bankBucks");

            scrollRect = genericView.GetComponent<ScrollRect>("items");

            list = itemsView.GetComponent<ShopUltimateViewList>("items");
            // Items for this list are placed directly under the list's own transform.
            list.itemsRoot = list.transform;

            InitLists();
        }

        /// <summary>
        /// The template becomes items_1 and four clones become items_2 to items_5, at indices 0 to
        /// 4. Clones copy whatever children the template has at this point.
        /// </summary>
        private void InitLists()
        {
            Rename(list, 1);
            lists.Add(list);

            for (int i = 2; i < 6; i++)
            {
                GameObject listObject = Instantiate(list.gameObject);
                // Passing false keeps the clone's local layout values under the shared parent.
                listObject.transform.SetParent(list.transform.parent, false);
                ShopUltimateViewList newList = listObject.GetComponent<ShopUltimateViewList>();
                Rename(newList, i);
                lists.Add(newList);
            }
        }

        /// <summary>
        /// Any category without its own case keeps the generic shop header.
        /// </summary>
        public void UpdateWindowNameForCategory(Data.UltimateShopItemType value)
        {
            string windowName = Data.Loc.Get("shopHeader");

            switch (value)
            {
                case Data.UltimateShopItemType.Equip:
                    windowName = Data.Loc.Get("shopTabEquipment");
                    break;
                case Data.UltimateShopItemType.Interior:
                    windowName = Data.Loc.Get("shopTabInterior");
                    break;
                case Data.UltimateShopItemType.Decor:
                    windowName = Data.Loc.Get("shopTabDecor");
                    break;
                case Data.UltimateShopItemType.SportEquip:
                    windowName = Data.Loc.Get("shopTabProEquip");
                    break;
                case Data.UltimateShopItemType.SportResources:
                    windowName = Data.Loc.Get("shopTabSportResources");
                    break;
                case Data.UltimateShopItemType.Bank:
                    windowName = Data.Loc.Get("bankHeader");
                    break;
                default:
                    break;
            }
            genericView.SetText("shopNameLabel", windowName);
        }

        /// <summary>
        /// An unrecognized category only logs. The scroll target and active flags are then applied
        /// to whichever list was already selected.
        /// </summary>
        public void SwitchTo(Data.UltimateShopItemType category)
        {
            switch (category)
            {
                case Data.UltimateShopItemType.Equip:
                    list = lists[0];
                    break;
                case Data.UltimateShopItemType.Decor:
                    list = lists[1];
                    break;
                case Data.UltimateShopItemType.Interior:
                    list = lists[2];
                    break;
                case Data.UltimateShopItemType.SportEquip:
                    list = lists[3];
                    break;
                case Data.UltimateShopItemType.SportResources:
                    list = lists[4];
                    break;
                default:
                    Debug.LogError("Wrong Category for shop view SwitchTo");
                    break;
            }
            // The scroll rect is retargeted so scrolling moves the newly active list, and every
            // other list is hidden.
            scrollRect.content = list.transform as RectTransform;
            foreach (ShopUltimateViewList l in lists)
            {
                l.gameObject.SetActive(l == list);
            }
        }

        private void Rename(ShopUltimateViewList list, int idx)
        {
            // Both the object name and the UIGenericViewItem alias are set, so each clone can be
            // addressed separately by name; every list needs a UIGenericViewItem.
            list.gameObject.name = "items_" + idx;
            UIGenericViewItem viewItem = list.gameObject.GetComponent<UIGenericViewItem>();
            viewItem.alias = list.gameObject.name;
        }

        public void ScrollToBegin()
        {
            // Only the horizontal offset is reset, since the lists scroll sideways.
            RectTransform listRect = (RectTransform)list.transform;
            Vector2 position = listRect.anchoredPosition;
            position.x = 0;
            listRect.anchoredPosition = position;
        }

        public void ShowCategories()
        {
            genericView.IsolateSubView("categories");
        }

        /// <summary>
        /// Shows the window first if it is inactive, then hands the category to the callback, which
        /// is expected to fill and switch the content.
        /// </summary>
        public void ShowCategory(Data.UltimateShopItemType category)
        {
            if (!gameObject.activeSelf)
                Show();

    		ShowCategory_Callback(category);
        }

        public void ShowItems()
        {
            genericView.IsolateSubView("items");

            onItemsShow.Invoke();
        }

        public void ShowBankCoins()
        {
            // The bank panel is isolated first, and its content is then filled by the callback.
            genericView.IsolateSubView("bankCoins");
            if (OnShowBankCoins_Callback != null)
                OnShowBankCoins_Callback();
            else
                Debug.LogError("OnShowCoinsShop_Callback is null");
        }

        public void ShowBankBucks()
        {
            genericView.IsolateSubView("bankBucks");
            if (OnShowBankBucks_Callback != null)
                OnShowBankBucks_Callback();
            else
                Debug.LogError("OnShowBankBucks_Callback is null");
        }

        /// <summary>
        /// Below aspect 1.45 there are two rows, otherwise one. Row height is the grid rect height
        /// minus vertical padding, minus one spacing when there are two rows, split evenly. Width
        /// is fixed at 460 below aspect 1.55, otherwise derived from height. At 1920x1080 (aspect
        /// 1.78) with a 600 high rect and 40 padding, that gives one row of 560 high cells that are
        /// 320 wide. The result is measured on the current list and applied to all five.
        /// </summary>
        private void UpdateConstraints()
        {
            var grid = list.GetComponent<GridLayoutGroup>();
            float aspect = (float) Screen.width / Screen.height;
            int rowsCount = aspect < 1.45f ? 2 : 1;
            float commonHeight = ((RectTransform)grid.transform).rect.height - grid.padding.vertical - (rowsCount > 1 ? grid.spacing.y : 0);
            Vector2 cellSize = grid.cellSize;
            cellSize.y = commonHeight / rowsCount;
            if (aspect < 1.55f)
                cellSize.x = 460;
            else if (aspect < 1.7f)
                cellSize.x = cellSize.y / 1.8f;
            else
                cellSize.x = cellSize.y / 1.75f;
            foreach (ShopUltimateViewList l in lists)
            {
                grid = l.GetComponent<GridLayoutGroup>();
                grid.constraintCount = rowsCount;
                grid.cellSize = cellSize;
            }
        }

        public void LockSportFeatures(bool value)
        {
            categoriesView.SetActive("lockSportEquip", value);
            categoriesView.SetActive("lockSportResources", value);
        }

        public void LockDecors(bool value) { categoriesView.SetActive("lockDecors", value); }

        private void Update()
        { 
            if (firstUpdate)
            {
                UpdateConstraints();
                firstUpdate = false;
            }
            if (OnLiveUpdate_Callback != null)
            {
                OnLiveUpdate_Callback();
            }
        }

        /// <summary>
        /// overriden because cross button should hide the view , else return to the main screnn
        /// </summary>
        public override void HideByUserClick()
        {
            // While the back button is visible, the close button's click runs the content-update
            // callback and leaves the window open; otherwise the window hides immediately.
            if (btnBackOn)
            {
                if (OnUpdateContentOnShow_Callback != null)
                    OnUpdateContentOnShow_Callback();
            }
            else
            {
                HideImmediatelyByUserClick();
            }
        }

        private void HideImmediatelyByUserClick()
        {
            // Runs the base hide behavior, skipping this class's back-button check.
            base.HideByUserClick();
        }

        /// <summary>
        /// The scroll rect is searched for in the items view and its children, whereas
        /// LockItemsScrolling expects it on the items view itself.
        /// </summary>
        public void ScrollToPosition(float normalizedPosition) { itemsView.gameObject.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition = normalizedPosition; }

        public void LockItemsScrolling(bool isLocked) { itemsView.gameObject.GetComponent<ScrollRect>().horizontal = !isLocked; }

        public override void Show(bool show)
        {
            // Only the window manager callbacks are notified here; activating or deactivating the
            // window is left to them.
            if (show)
            {
    			if (OnShow_WndManager != null)
    				OnShow_WndManager();
    			else Debug.LogError("WindowManager : onShow == null");
            }
            else
            {
                if (OnHide_WndManager != null)
                    OnHide_WndManager();
                else Debug.LogError("WindowManager : onHide == null");
            }
        }
        #endregion
    }
}
