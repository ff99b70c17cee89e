/*
 * Drives the juice bar window: recipe items dragged onto order slots, order slots with timers,
 * skip and unlock buttons, and a storage counter. Awake clones the first recipe and first order
 * templates into eight recipes and six order slots. Drag state lives in static fields of
 * JuiceDragHandler, which calls OnDragBegin and OnDragEnd through actions set by SubscribeOnDrag.
 * A caller feeds orders through the Orders setter and storage values through UpdateStorageInfo,
 * and UpdateOrdersCallback is polled each frame while any order is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Juice
{
    [RequireComponent(typeof(UIGenericView))]
    public class MakeJuiceView : UIBaseView
    {
        /// <summary>
        /// Number of open order slots; SetOrders and UpdateArrows read it, so set it before
        /// assigning Orders.
        /// </summary>
        [HideInInspector]
        public int orderSlotsAvailable;
        
        /// <summary>
        /// Written into the unlock price text of every slot.
        /// </summary>
        [HideInInspector]
        public int orderSlotUnlockPrice;
        
        /// <summary>
        /// Write-only; each assignment redraws all slots through SetOrders.
        /// </summary>
        [HideInInspector]
        public List<JuiceOrderLogic> Orders { set { SetOrders(value); } }
        
        /// <summary>
        /// Called every frame while the first slot shows an icon; see Update.
        /// </summary>
        [HideInInspector]
        public Action UpdateOrdersCallback;

        public Action onStorageClick { set { genericView.SetButtonCallback("btnStorageHud", value); } }
        
        [HideInInspector]
        public List<MakeJuiceOrderItemView> orderViews = new List<MakeJuiceOrderItemView>();
        
        public List<JuiceRecipeItemView> recipes = new List<JuiceRecipeItemView>();

        [HideInInspector]
        public JuiceRecipeDetailsView recipeDetails;

        /// <summary>
        /// Optional; when null, SetOrders falls back to the order's own skip cost.
        /// </summary>
        public GetOrderSkipCost_d getOrderSkipCost;
        
        /// <summary>
        /// Read unguarded when a claimed juice lands in OnClaimJuice; UpdateStorageInfo(int, int)
        /// replaces this and the capacity getter.
        /// </summary>
        public Func<string> storageInfoGetter;

        public Func<float> storageCapacityGetter;

        public Func<bool> storageButtonEnableGetter;

        /// <summary>
        /// Canvas group over the order slots; raycasts are off during a drag and turned back on by
        /// OnDragEnd or OnDrop.
        /// </summary>
        private CanvasGroup ordersCanvas;
        private Image flyJuice;

        protected void Awake()
        {
            base.Awake();

            ordersCanvas = genericView.GetComponent<CanvasGroup>("orders");
            
            // The scene holds recipe1; the clones are placed beside it and each gets its own alias
            // so it can be found by name.
            UIGenericView recipeTemplate = genericView.GetSubView("recipe1");
            recipes.Add(recipeTemplate.GetComponent<JuiceRecipeItemView>());
            // i runs 2 to 8, so with the template there are eight recipes.
            for (int i = 2; i <= 8; ++i)
            {
                var recipeObject = Instantiate(recipeTemplate.gameObject, recipeTemplate.transform.parent);
                recipeObject.name = $"Recipe{i}";
                var recipeView = recipeObject.GetComponent<JuiceRecipeItemView>();
                recipeView.genericView.alias = $"recipe{i}";
                recipes.Add(recipeView);
            }
            
            UIGenericView orderRecipeTemplate = genericView.GetSubView("order1");
            orderViews.Add(orderRecipeTemplate.GetComponent<MakeJuiceOrderItemView>());
            // i runs 1 to 5, so with the template there are six order slots; clones get idx 1 to 5
            // and the template's idx is left as it is.
            for (int i = 1; i < 6; ++i)
            {
                var orderObject = Instantiate(orderRecipeTemplate.gameObject, orderRecipeTemplate.transform.parent);
                MakeJuiceOrderItemView orderView = orderObject.GetComponent<MakeJuiceOrderItemView>();
                orderView.idx = i;
                orderViews.Add(orderView);
            }

            recipeDetails = GetComponentInChildren<JuiceRecipeDetailsView>();
            // The details panel stays on from here until Start turns it off.
            recipeDetails.turnOn = true;

            flyJuice = genericView.GetComponent<Image>("flyJuice");
        }


        private void Start()
        {
            base.Start();

            recipeDetails.turnOn = false;
        }

        private void Update()
        {
            // The first slot's icon is active only while at least one order is shown, since
            // SetOrders shows icons for idx below the order count.
            if (orderViews[0].icon.gameObject.activeSelf)
            {
                if (UpdateOrdersCallback != null)
                {
                    UpdateOrdersCallback();
                }
                else
                {
                    Debug.LogError("MakeJuiceView UpdateOrdersCallback == NULL");
                }
            }
        }

        /// <summary>
        /// Turns raycasts on the order slots back on after a drop.
        /// </summary>
        void OnDrop()
        {
            ordersCanvas.blocksRaycasts = true;
        }

        /// <summary>
        /// Orders beyond orderSlotsAvailable are ignored. Example with 3 open slots and 5 orders:
        /// the count is 3, slots 0 to 2 show orders, slot 3 is visible with its unlock button,
        /// slots 4 and 5 are hidden.
        /// </summary>
        private void SetOrders(List<JuiceOrderLogic> list)
        {
            int list_count = Math.Min(list.Count, orderSlotsAvailable);

            for (int idx = 0; idx < orderViews.Count; idx++)
            {
                orderViews[idx].btnUnlock.gameObject.SetActive(idx >= orderSlotsAvailable);
                // Uses <= so one locked slot past the open ones stays visible to offer unlocking.
                orderViews[idx].gameObject.SetActive(idx <= orderSlotsAvailable);
                orderViews[idx].txtUnlockPrice.text = orderSlotUnlockPrice.ToString();
            }
            for (int idx = 0; idx < orderViews.Count; idx++)
            {
                MakeJuiceOrderItemView juiceView = orderViews[idx];
                juiceView.icon.gameObject.SetActive(idx < list_count);
                juiceView.btn.gameObject.SetActive(idx < list_count);
                // Every slot is reset to normal size first; only an unfinished first order is
                // enlarged below.
                juiceView.transform.localScale = new Vector3(1f, 1f, 1f);
                if (idx < list_count)
                {
                    JuiceOrderLogic order = list[idx];
                    StorableType type = list[idx].Type;
                    juiceView.icon.sprite = type.GetIcon();
                    // Only an unfinished order gets a skip button.
                    juiceView.btnSkip.gameObject.SetActive(order.Time.secondsToFinish > 0f);
                    if (order.Time.secondsToFinish > 0f)
                    {
                        // Only the first order shows its timer; later unfinished orders hide
                        // timer, skip and button and keep just their icon.
                        if (idx > 0)
                        {
                            juiceView.txtTimer = string.Empty;
                            juiceView.btnSkip.gameObject.SetActive(false);
                            juiceView.btn.gameObject.SetActive(false);
                        }
                        else
                        {
                            // The skip cost getter gets the remaining seconds cut to an int, e.g.
                            // 12.7 s gives 12.
                            juiceView.txtTimer = PrintHelper.GetTimeString(order.Time.timeSpan);
                            // With no cost getter set, the order's own fit bucks skip price is
                            // shown, or 1 when it has none.
                            juiceView.txtSkipCost = getOrderSkipCost == null ?
                                (order.SkipCost?.FitBucks().Amount ?? 1) : getOrderSkipCost((int)order.Time.secondsToFinish);
                            juiceView.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                        }
                    }
                    else
                    {
                        // A finished order shows the localized ready text.
                        juiceView.txtTimer = Loc.Get("idReady");
                    }
                }
                else
                {
                    // Slots with no order clear their timer and hide the skip button.
                    juiceView.txtTimer = string.Empty;
                    juiceView.btnSkip.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// storageButtonEnableGetter is invoked without a null check, so it must be assigned before
        /// the window is shown.
        /// </summary>
        protected override void OnShow()
        {
            // Show callbacks run in a fixed order: content update, show callback, then the
            // handler.
            if(OnUpdateContentOnShow_Callback!=null)
            {
                OnUpdateContentOnShow_Callback();
            }
            if(OnShow_Callback!=null)
            {
                OnShow_Callback();
            }
            if(OnShowHandler!=null)
            {
                OnShowHandler.Invoke();
            }
            // The claim animation shows flyJuice and hides it when it lands; it starts hidden on
            // each show.
            genericView.SetActive("flyJuice",false);
            genericView.GetComponent<Button>("btnStorageHud").enabled = storageButtonEnableGetter();
            // The storage fill is known once UpdateStorageInfo has been given it.
            if (storageInfoGetter != null && storageCapacityGetter != null)
                UpdateStorageInfo();
        }

        public override WindowType Type { get { return new WindowTypes.MakeJuice(); } }

        /// <summary>
        /// Compares recipe image objects by reference; -1 means the object is no recipe's image,
        /// which OnDragBegin treats as no placeholder needed.
        /// </summary>
        public int GetIndexOfDraggable(GameObject draggable)
        {
            for (int i = 0; i < recipes.Count; i++)
            {
                if(recipes[i].imgObj == draggable)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only the first JuiceDropHandler found, inactive ones included, gets the callback; a
        /// later call replaces it.
        /// </summary>
        public void SubscribeOnDrop(Action onDrop)
        {
            JuiceDropHandler dropHandler = GetComponentInChildren<JuiceDropHandler>(true);
            dropHandler.OnDropCallback = onDrop;
        }

        /// <summary>
        /// Every drag handler under this view, active or not, shares the same pair of callbacks.
        /// </summary>
        public void SubscribeOnDrag(Action begin, Action end)
        {
            JuiceDragHandler[] dragHandlers = GetComponentsInChildren<JuiceDragHandler>(true);
            foreach (var dragHandler in dragHandlers)
            {
                dragHandler.OnDragBeginCallback = begin;
                dragHandler.OnDragEndCallback = end;
            }
        }

        /// <summary>
        /// Attaches the details panel to the dragged item at its origin so it moves with it.
        /// JuiceDragHandler sets itemBeingDragged before calling back here, so it is set when this
        /// runs from a drag.
        /// </summary>
        public void OnDragBegin(int index)
        {
            recipeDetails.turnOn = true;
            recipeDetails.transform.SetParent(JuiceDragHandler.itemBeingDragged.transform, worldPositionStays:false);
            recipeDetails.transform.localPosition = Vector3.zero;
            // For a recipe index, EmptyFrame takes that sibling position to hold the gap while the
            // item's parent moves under Recepies, keeping its world position; the active check
            // stops a second begin from moving them again.
            if (index >= 0 && !genericView.GetActive("EmptyFrame"))
            {
                genericView.SetActive("EmptyFrame", true);
                genericView.GetTransform("EmptyFrame", false).SetSiblingIndex(index);
                JuiceDragHandler.itemBeingDragged.transform.parent.SetParent(genericView.GetTransform("Recepies", false), true);
            }
            ordersCanvas.blocksRaycasts = false;
        }

        /// <summary>
        /// Undoes OnDragBegin and clears the static drag state that JuiceDragHandler checks.
        /// </summary>
        public void OnDragEnd()
        {
            recipeDetails.turnOn = false;
            genericView.SetActive("EmptyFrame", false);
            // The item is put back only when an index was recorded and an item is still held.
            if(JuiceDragHandler.itemDraggedIndex >= 0
                && JuiceDragHandler.itemBeingDragged != null)
            {
                // Returns the item's parent to itemsHolder at its old sibling index.
                JuiceDragHandler.itemBeingDragged.transform.parent.SetParent(genericView.GetTransform("itemsHolder", false), true);
                JuiceDragHandler.itemBeingDragged.transform.parent.SetSiblingIndex(JuiceDragHandler.itemDraggedIndex);
            }
            // Clearing this lets JuiceDragHandler.OnBeginDrag accept the next drag.
            JuiceDragHandler.itemBeingDragged = null;
            ordersCanvas.blocksRaycasts = true;
            JuiceDragHandler.itemDraggedIndex = -1;
        }
        
        /// <summary>
        /// Shows an arrow on only the first free open slot while an item is dragged, and clears all
        /// others. Example: 4 open slots and 2 orders put the arrow on slot 2; 4 orders or no drag
        /// show none.
        /// </summary>
        public void UpdateArrows(List<JuiceOrderLogic> list)
        {
            int list_count = Math.Min(list.Count, orderSlotsAvailable);
            bool foundFreeSlot = false;
            for (int idx = 0; idx < orderViews.Count; idx++)
            {
                if(idx >= list_count && idx < orderSlotsAvailable && !foundFreeSlot && JuiceDragHandler.itemBeingDragged != null)
                {
                    orderViews[idx].orderArrowEnable = true;
                    foundFreeSlot = true;
                }
                else
                {
                    orderViews[idx].orderArrowEnable = false;
                }
            }
        }

        public JuiceDragHandler GetDragHandler(int index)
        {
            // No range check; index must lie between 0 and recipes.Count - 1.
            return recipes[index].dragHandler;
        }

        /// <summary>
        /// Copies the slot's icon into flyJuice, flies it from the slot to the storage button in
        /// one second with a cubic ease-in, then hides it and refreshes the storage text.
        /// </summary>
        public void OnClaimJuice(int index)
        {
            flyJuice.sprite = orderViews[index].icon.sprite;
            var flyJuiceObject = flyJuice.gameObject;
            flyJuiceObject.SetActive(true);
            flyJuiceObject.transform.position = orderViews[index].transform.position;
            var targetTransform = genericView.GetTransform("btnStorageHud", false);
            LeanTween.move(flyJuiceObject, targetTransform, 1f).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
                {
                    flyJuiceObject.SetActive(false);
                    genericView.SetText("storageText", storageInfoGetter());
                });
        }

        /// <summary>
        /// Keeps the storage fill for the text ("count/capacity") and bar shown now and on every
        /// later show.
        /// </summary>
        public void UpdateStorageInfo(int countTotal, int capacity)
        {
            storageInfoGetter = () => countTotal + "/" + capacity;
            // Zero capacity gives 0 instead of dividing by zero; 5 of 20 gives 0.25.
            storageCapacityGetter = () => capacity > 0 ? (float)countTotal / capacity : 0f;
            UpdateStorageInfo();
        }

        /// <summary>
        /// Needs both getters set; OnShow checks first, other callers must make sure of it.
        /// </summary>
        public void UpdateStorageInfo()
        {
            genericView.SetText("storageText", storageInfoGetter());
            genericView.SetSliderValue("storageBar", storageCapacityGetter());
        }

    }

    /// <summary>
    /// Makes a recipe image draggable; pointer down and up also begin and end a drag, so a press
    /// without motion acts like a drag. The static itemBeingDragged allows one drag at a time and
    /// is cleared in MakeJuiceView.OnDragEnd.
    /// </summary>
    public class JuiceDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Shared by every handler: while it is set, OnBeginDrag on any handler returns at once.
        /// </summary>
        public static GameObject itemBeingDragged;
        /// <summary>
        /// Reset to -1 by MakeJuiceView.OnDragEnd, which uses it as the sibling index to put the
        /// item back at.
        /// </summary>
        public static int itemDraggedIndex;
        private Vector3 startPosition;
        private CanvasGroup canvasGroup;

        private Camera cam;
        public Action OnDragBeginCallback;
        public Action OnDragEndCallback;

        private void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // The GUI camera is needed to map screen points into the parent's local rect space.
            cam = GUIRoot.instance.GetComponentInChildren<Camera>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (itemBeingDragged != null)
            {
                return;
            }
            itemBeingDragged = gameObject;
            startPosition = transform.position;
            // The dragged image stops catching raycasts so objects under the pointer can get the
            // drop.
            canvasGroup.blocksRaycasts = false;
            if (OnDragBeginCallback != null)
            {
                OnDragBeginCallback();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (itemBeingDragged == gameObject)
            {
                Vector2 position;
                // Reads Input.mousePosition and converts it into the parent's local space.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, Input.mousePosition, cam, out position);
                transform.localPosition = position;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if(itemBeingDragged == gameObject)
            {
                canvasGroup.blocksRaycasts = true;
                transform.position = startPosition;
                // Ends with the item at its parent's origin.
                transform.localPosition = Vector3.zero;
                if (OnDragEndCallback != null)
                {
                    OnDragEndCallback();
                }
            }
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // Pointer down starts the drag at once; the itemBeingDragged guard then makes the
            // event system's own OnBeginDrag do nothing.
            OnBeginDrag(eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            // Pointer up ends it; if the end callback cleared itemBeingDragged, the later
            // OnEndDrag does nothing.
            OnEndDrag(eventData);
        }
    }
}
