/*
 * Presents the juice bar. It links the logic object to the make-juice window, the HUD skip panel,
 * confirm dialogs, overhead icons and the fruit tree actors in the room. Awake and Start hook
 * click handlers, window callbacks, interaction-provider events and signals, and OnDestroy removes
 * most of them again. The logic pushes tree state in through InitTree and UpdateFruitTree, which
 * redraw each tree's overhead icon. Taps and drags flow back out as calls such as ClaimOrder,
 * Make, CollectFruitsFromTree and TryUnlockTree. Shared state is the one selected tree, the recipe
 * picked up by a drag and consumed on drop, and the running camera job that keeps the window from
 * opening twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Juice;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using LevelUpSignal = GalraLio.MyGym.Core.Strange.Signals.LevelUpSignal;
using StorageUpdatedSignal = GalraLio.MyGym.Core.Strange.Signals.StorageUpdatedSignal;
using WindowRequestSignal = GalraLio.MyGym.Core.Strange.Signals.WindowRequestSignal;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Presentation.Facades
{

    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Juice Bar Game")]
    public class PresentationJuiceBarGame : PresentationJuiceBarBase
    {
        /// <summary>
        /// Holds -1 when no LeanTween id is stored, and OnDestroy cancels a tween only when the
        /// value differs from -1.
        /// </summary>
        private int leanTweenUpdater = -1;

        #region FruitTreeUI

        /// <summary>
        /// Both overhead icons on trees are built from this one prefab: the fruit-count icon on
        /// unlocked trees and the unlock icon on locked ones.
        /// </summary>
        [SerializeField]
        [Header("Fruit tree Overhead UI")]
        protected SingleActionIcon fruitTreeOverheadIconPrefab;

        /// <summary>
        /// Sprite on a locked tree's icon when the tree can be unlocked; that icon has an empty
        /// label.
        /// </summary>
        [SerializeField]
        protected Sprite fruitTreeUnlockAvailableIcon;

        /// <summary>
        /// World offset for the unlock icon, passed to the actor's position provider in
        /// UpdateTreeUI.
        /// </summary>
        [SerializeField]
        protected Vector3 lockedFruitTreeOverheadUIShift;

        /// <summary>
        /// World offset for the fruit-count icon shown over unlocked trees.
        /// </summary>
        [SerializeField]
        protected Vector3 unlockedFruitTreeOverheadUIShift;


        /// <summary>
        /// Cursor prefabs are instantiated once in Awake, and GetCursorObject picks one of them by
        /// the tree's unlocked flag.
        /// </summary>
        [SerializeField]
        [Header("Fruit Tree Selection cursor settings")]
        protected GameObject treeSelectionLockedCursorPrefab;
        [SerializeField]
        protected GameObject treeSelectionCursorPrefab;
        
        /// <summary>
        /// A single cursor instance is shared by all trees, and it stays null when its prefab is
        /// not assigned.
        /// </summary>
        protected GameObject treeSelectionLockedCursorInstance;
        protected GameObject treeSelectionCursorInstance;

        #endregion

        #region JuicersUI

        /// <summary>
        /// Prefab for the juice icon shown over a character in OnJuicerTransfer; when it is null no
        /// icon is shown.
        /// </summary>
        [Header("Overhead UI")]
        [SerializeField]
        protected SingleActionIcon characterOverheadIconPrefab;

        #endregion
        
        #region Dependencies
        /// <summary>
        /// Dependencies are filled by property injection. Awake already adds listeners to
        /// StorageUpdatedSignal and GameStarted, so these must be set before Awake runs.
        /// </summary>
        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public Logic.Storables.IStorage Storage { get; set; }
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        [Inject]
        public IDateTime DateTime { get; set; }
        [Inject]
        public StorageUpdatedSignal StorageUpdatedSignal { get; set; }
        /// <summary>
        /// These two have private getters, so only this class reads them.
        /// </summary>
        [Inject]
        public LevelUpSignal LevelUpSignal { private get; set; }
        [Inject]
        public Core.Strange.Signals.GameStarted GameStarted { private get; set; }

        #endregion
        
        /// <summary>
        /// Only stores the logic reference, without hooking any events. Start and every callback
        /// dereference logic without a null check, so this must run before Start.
        /// </summary>
        public override void Subscribe(LogicJuiceBar logicJuiceBar)
        {
            logic = logicJuiceBar;
        }

        #region State
        /// <summary>
        /// The tree that is currently selected, or null. It is changed only through SelectTree, and
        /// IsTreeSelected compares by reference.
        /// </summary>
        protected IFruitTreeActor selectedTree;
        #endregion
        
        /// <summary>
        /// Set by OnDragBegin from the dragged recipe index, read by MakeJuice after the drop, and
        /// reset to null there whatever the result.
        /// </summary>
        protected JuiceRecipesTableData currentRecipe;

        /// <summary>
        /// FormerlySerializedAs lets Unity load data saved under the field name cloudObject into
        /// this field.
        /// </summary>
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("cloudObject")]
        protected BarJuiceCloudView.Holder juiceCloudView = new BarJuiceCloudView.Holder();

        protected override void Awake()
        {
            base.Awake();
            
            #region TreeUI

            // Each cursor is parented under this object with worldPositionStays false and starts
            // inactive.
            if (treeSelectionLockedCursorPrefab != null)
            {
                treeSelectionLockedCursorInstance = Instantiate(treeSelectionLockedCursorPrefab);
                treeSelectionLockedCursorInstance.transform.SetParent(transform, false);
                treeSelectionLockedCursorInstance.SetActive(false);
            }

            if (treeSelectionCursorPrefab != null)
            {
                treeSelectionCursorInstance = Instantiate(treeSelectionCursorPrefab);
                treeSelectionCursorInstance.transform.SetParent(transform, false);
                treeSelectionCursorInstance.SetActive(false);
            }
            
            // Every tree actor reports clicks to OnTreeActorClick, and OnDestroy removes the same
            // listeners.
            if(actors != null)
            {
                foreach (IFruitTreeActor treeActor in actors.Values)
                {
                    treeActor.pointerClickEvent.AddListener(OnTreeActorClick);
                }
            }

            #endregion

            #region JuicerUI

            // The HUD juice bar button moves the camera to the room through OnButtonJuiceBarClick.
            gui.hud.Get<View.UI.HUD.Elements.Buttons.JuiceBarHudButton>().Clicked += OnButtonJuiceBarClick;

            #endregion

            #region Kick UI

            // The order icon singleton routes its kick request here, and KickSelectedJuicer asks
            // for confirmation first.
            JuicerOrderIcon.instance.OnKickRequest = KickSelectedJuicer;

            #endregion

            StorageUpdatedSignal.AddListener(OnStorageUpdated);
            GameStarted.AddListener(OnGameStarted);
        }

        protected override void Start()
        {
            base.Start();


            #region Make Juice

            // Dropping a dragged recipe starts MakeJuice. Drag begin and end update the recipe
            // details and arrows.
            gui.makeJuice.SubscribeOnDrop(OnDrop);
            gui.makeJuice.SubscribeOnDrag(OnDragBegin, OnDragEnd);
            // Each order view reports claim and skip with its order index, and its unlock button
            // goes straight to the logic.
            foreach (var recipe in gui.makeJuice.orderViews)
            {
                recipe.Claimed += OnClaimOrder;
                recipe.Skiped += OnSkipOrder;
                recipe.OnClickUnlockCallback = logic.OnOrderSlotUnlockClick;
            }

            // The details panel asks Storage for counts on demand, not from a cached value.
            gui.makeJuice.recipeDetails.ResourceCount = Storage.GetResourcesCount;

            // The window itself calls these, to refresh orders and to rebuild its whole content
            // when it is shown.
            gui.makeJuice.UpdateOrdersCallback = UpdateOrders;
            gui.makeJuice.OnUpdateContentOnShow_Callback = UpdateMakeJuice;

            #endregion

            #region SpecificCallbacks

            clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
            characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
            equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            gui.makeJuice.onShowByCityClick += OnShowByCityClick;
            gui.JuiceBarLockedWindow.onShowByCityClick += CityClickLocker;
            // The storage button hides the window and opens storage only once the camera has
            // returned; OnCameraUnstash then removes itself, so one click opens storage once.
            gui.makeJuice.onStorageClick = () =>
            {
                gui.makeJuice.Hide();
                CameraController.instance.onTransformUnstashComplete += OnCameraUnstash;
            };
            // The storage button is disabled while any tutorial runs.
            gui.makeJuice.storageButtonEnableGetter = () => !LogicTutorial.IsAnyTutorialRunning;

            #endregion
            
            // The juice cloud icon is pinned to the JuiceCloud object's position as read here, and
            // tapping it claims every ready order.
            juiceCloudView.Instantiate(this, true);
            juiceCloudView.icon.worldPositionProvider = new FixedWorldPositionProvider(JuiceCloud.instance.transform.position, true);
            juiceCloudView.instance.btn.onClick.AddListener(OnClickJuiceCloud);

            LevelUpSignal.AddListener(OnLevelUp);

            // Polls ready orders once a second for as long as the coroutine runs; Unity stops it
            // when this object is destroyed or deactivated.
            StartCoroutine(UpdateJuiceCloud());
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Subscriptions below mirror those made in Awake and Start. Each target is
            // null-checked first, since parts of the GUI or providers may already be gone during
            // teardown.
            if (leanTweenUpdater != -1) LeanTween.cancel(leanTweenUpdater);
            #region Subscriptions
            if (gui != null)
            {
                if(gui.makeJuice != null)
                {
                    gui.makeJuice.onShowByCityClick -= OnShowByCityClick;

                    gui.makeJuice.storageButtonEnableGetter = null;
                    gui.makeJuice.onStorageClick = null;
                    gui.makeJuice.UpdateOrdersCallback = null;
                    gui.makeJuice.recipeDetails.ResourceCount = null;
                    gui.makeJuice.OnUpdateContentOnShow_Callback = null;

                    foreach (var recipe in gui.makeJuice.orderViews)
                    {
                        recipe.Claimed -= OnClaimOrder;
                        recipe.Skiped -= OnSkipOrder;
                        recipe.OnClickUnlockCallback = null;
                    }
                }

                if(gui.JuiceBarLockedWindow != null)
                    gui.JuiceBarLockedWindow.onShowByCityClick -= CityClickLocker;
            }

            if (characterInteractionProvider != null)
                characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
            if (equipmentInteractionProvider != null)
                equipmentInteractionProvider.onEquipmentSelected -= OnEquipmentSelected;
            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
                clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;

            }
            #endregion

            #region TreeUI
            if(actors != null)
            {
                foreach (IFruitTreeActor treeActor in actors.Values)
                {
                    treeActor.pointerClickEvent.RemoveListener(OnTreeActorClick);
                }

                // With actors cleared, later InitTree, UpdateFruitTree and tree-click calls fall
                // into their null-checked branches and find no tree.
                actors = null;
            }
            #endregion
            LevelUpSignal.RemoveListener(OnLevelUp);
            GameStarted.RemoveListener(OnGameStarted);
            StorageUpdatedSignal.RemoveListener(OnStorageUpdated);
        }

        /// <summary>
        /// The status argument is ignored, and equipment visibility is refreshed on every game
        /// start.
        /// </summary>
        private void OnGameStarted(bool status)
        {
            UpdateJuiceEquipmentView();
        }

        private void OnLevelUp(int lvl)
        {
            // Level-ups before the feature is usable leave equipment visibility unchanged.
            if (!logic.CanUseMyFeature.CanUse)
                return;

            UpdateJuiceEquipmentView();
        }

        private void UpdateJuiceEquipmentView()
        {
            if (juiceBarRoomView == null)
                return;

            // Inactive children are included, so equipment hidden earlier can be shown again.
            // Example: an actor with showAtLevel 5 is hidden at level 4 and shown after the
            // level-up to 5.
            var equipmentActors = juiceBarRoomView.RoomObject.GetComponentsInChildren<IEquipmentActor>(true);
            foreach (var actorScript in equipmentActors)
            {
                actorScript.gameObject.SetActive(actorScript.showAtLevel <= PlayerProfile.level);
            }
        }

        public IEnumerator UpdateJuiceCloud()
        {
            while (true)
            {
                juiceCloudView.icon.gameObject.SetActive(true);
                // Each tick rebuilds the item list from GetOrdersReadyInfo: one entry per juice
                // type with its ready count, in that method's order.
                juiceCloudView.instance.items = GetOrdersReadyInfo().Select(i => i.Value).ToList();
                yield return new WaitForSeconds(1.0f);
            }
        }

        public void OnClickJuiceCloud()
        {
            // ClaimOrder is called once for every ready order, from the highest index down, so
            // earlier claims do not shift the indices of later ones.
            var readyIndices = logic.Orders
                .Select((o, i) => new {o, i})
                .Where(oi => oi.o.Time != null && oi.o.Time.SecondsToFinish <= 0)
                .Select(oi => oi.i)
                .OrderByDescending(i => i)
                .ToList();
            // Example: orders [ready, waiting, ready] give readyIndices [2, 0], so order 2 is
            // claimed before order 0.
            foreach (var index in readyIndices)
                logic.ClaimOrder(index);
        }

        public Logic.Storables.StorableType[] GetOrdersReadyAsResourceSequence()
        {
            // An order counts as ready when it has a timer whose SecondsToFinish is zero or less.
            // One entry is kept per ready order, so repeated types appear repeatedly.
            return logic.Orders.Where(order => order.Time != null && order.Time.SecondsToFinish <= 0).Select((order) => order.Type).ToArray();
        }

        public IEnumerable<KeyValuePair<int, StorageItemInfo>> GetOrdersReadyInfo()
        {
            // Ready orders are grouped by type. Each key is the index of the first ready order of
            // that type, and results are sorted by that index in descending order. Example: ready
            // orders A at 0, B at 1 and A at 3 give [(1, B×1), (0, A×2)]. The query is lazy and
            // runs again on each enumeration.
            return logic.Orders
                .Select((o, i) => new {o, i})
                .Where(oi => oi.o.Time != null && oi.o.Time.SecondsToFinish <= 0)
                .GroupBy(oi => oi.o.Type)
                .Select(g => new {Type = g.Key, Count = g.Count(), OrderIndex = g.First().i})
                .OrderByDescending(r => r.OrderIndex)
                .Select(r => new KeyValuePair<int, StorageItemInfo>(r.OrderIndex,
                    new StorageItemInfo
                    (
                        r.Type,
                        r.Count
                    )));
        }

        public override void UpdateMakeJuice()
        {
            // Any selected tree is deselected first: with a non-null selection and a null
            // argument, SelectTree takes its change branch.
            if (selectedTree != null)
                SelectTree(null, true);
            var makeJuice = gui.makeJuice;
            gui.makeJuice.orderSlotsAvailable = logic.orderSlotsAvailable;
            var availableJuices = logic.availableJuices;
            int availableJuicesCount = availableJuices.Count;
            // Recipe views past the number of available juices are hidden. Example: 5 views and 3
            // juices leave views 3 and 4 hidden, while views 0–2 take juice icons and need-markers
            // from the logic.
            for (int i = 0; i < makeJuice.recipes.Count; i++)
            {
                makeJuice.recipes[i].gameObject.SetActive(i < availableJuicesCount);
                if(i < availableJuicesCount)
                {
                    StorableType juiceType = availableJuices[i];
                    makeJuice.recipes[i].icon = Storable.GetIcon(juiceType);
                    makeJuice.recipes[i].attention = logic.IsJuiceNeeded(juiceType);
                }
            }

            // The order list is refreshed last, after the slot count and unlock price, through
            // UpdateOrders.
            gui.makeJuice.orderSlotUnlockPrice = logic.GetOrderUnlockCost();
            UpdateOrders();
        }
        
        public override void BuyShortageOfFruits(JuiceRecipesTableData recipe)
        {
            Cost c = recipe.cost;
            var price = PlayerProfile.GetPriceShortage(c.ToItemPrice());
            // When GetPriceShortage returns null, no dialog is set up.
            if (price != null)
            {
                gui.confirmWithBucks.OnNeedResources2(price, playerProfileInteractionProvider.storage.GetExtraBucksPrice(c.ToItemPrice()).value, false);
                gui.confirmWithBucks.OnOpenShop = () =>
                {
                    WindowWithOptionsRequest.Dispatch(
                            new WindowTypes.Bank(),
                            new BankWindowOptions() {Currency = CurrencyType.FitBucks});
                    
                    Analytics.DetailedGameEvent("Bank Open", "From", "PresentationJuiceBar:BuyShortageOfFruits");
                };
                // The make-juice window reopens only when the logic reports that the purchase
                // succeeded.
                gui.confirmWithBucks.OnConfirm = () =>
                {
                    if (logic.BuyShortageOfFruits(recipe))
                    {
                        gui.makeJuice.Show();
                    }
                };

            }

        }

        #region FruitTreeUI

        public override void InitTree(string treeName, bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft)
        {
            IFruitTreeActor treeActor;

            // Trees are matched by name against actors. An unknown name only logs a warning, and
            // no actor is created.
            if(actors != null && actors.TryGetValue(treeName, out treeActor))
            {
                treeActor.Init(this, juiceBarRoomView.RoomConductor, juiceBarRoomView.ActorsDisplayMode, unlocked, canUnlock, unlockLevel, unlockCost, numFruits, maxFruits, regenTotalTime, regenNextTimeLeft);

                UpdateTreeUI(treeActor);
            }
            else
            {
                Debug.LogWarning(string.Format("There's no Juice Bar tree actor with a name '{0}' in a RoomObject of JuiceBar.", treeName));
            }
        }

        public override void UpdateFruitTree(string treeName, bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft)
        {
            IFruitTreeActor treeActor;

            if(actors != null && actors.TryGetValue(treeName, out treeActor))
            {
                treeActor.UpdateState(unlocked, canUnlock, numFruits, regenTotalTime, regenNextTimeLeft);

                UpdateTreeUI(treeActor);

                // Only the selected tree's skip panel is refreshed, so its countdown follows the
                // new regeneration times.
                if(IsTreeSelected(treeActor))
                {
                    UpdateSkipPanel(treeActor);
                }
            }
            else
            {
                Debug.LogWarning(string.Format("There's no Juice Bar tree actor with a name '{0}' in a RoomObject of JuiceBar.", treeName));
            }
        }

        public override void SelectFruitTreeByIndex(int index)
        {
            // Any negative index clears the selection.
            if (index < 0)
            {
                SelectTree(null);
            }
            else
            {
                if(juiceBarRoomView != null && juiceBarRoomView.RoomObject)
                {
                    // Indexes follow GetComponentsInChildren order and include inactive trees, and
                    // an index past the end does nothing. This local array hides the actors field.
                    // Choosing the tree that is already selected deselects it, because SelectTree
                    // toggles by default.
                    IFruitTreeActor[] actors = juiceBarRoomView.RoomObject.GetComponentsInChildren<IFruitTreeActor>(true);

                    if (actors.Length > index)
                        SelectTree(actors[index]);
                }
            }
        }
        #endregion

        #region MakeJuiceUI

        public override void ShowMakeJuiceUI()
        {
            // While a job is running, further calls are ignored; the job clears the field when it
            // ends.
            if (showMakeJuiceUIJob == null)
            {
                showMakeJuiceUIJob = ShowMakeJuiceUIJob();
                StartCoroutine(showMakeJuiceUIJob);
            }
        }

        #endregion

        #region JuicerUI

        internal void OnJuicerTransfer(int personId)
        {
            ICharacterActor characterActor = characterInteractionProvider.GetCharacterActorBy(personId);
            if (characterActor != null)
            {
                var availableJuices = logic.availableJuices;
                if (availableJuices.Count > 0 && characterOverheadIconPrefab != null)
                {
                    // Random.Range with int bounds excludes the upper bound, so the index stays
                    // within 0 to Count−1. The icon hides itself after 3 seconds.
                    StorableType juiceType = logic.availableJuices.ElementAtOrDefault(UnityEngine.Random.Range(0, availableJuices.Count));
                    var holder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab, null, false);
                    holder.instance.iconSprite = Storable.GetIcon(juiceType);
                    holder.icon.autoHideDelay = 3f;
                    var worldPositionProvider = new View.Actors.OverheadUI.ActorPositionWorldPositionProvider<int>(characterActor, true);
                    holder.icon.worldPositionProvider = worldPositionProvider;
                    characterActor.SetOverheadUIIcon(holder, false);
                }
            }
        }
        
        #endregion

        public override GameObject GetCursorObject(IFruitTreeActor actor)
        {
            // Either instance can be null when its prefab is unassigned.
            return actor.unlocked ? treeSelectionCursorInstance : treeSelectionLockedCursorInstance;
        }

        #region Callbacks

        private void OnShowByCityClick()
        {
            // Tapping the building opens the window only outside tutorials and when the feature is
            // usable.
            if (!LogicTutorial.IsAnyTutorialRunning && logic.CanUseMyFeature.CanUse)
            {
                ShowMakeJuiceUI();
            }
        }

        public void CityClickLocker()
        {
            var result = logic.CanUseMyFeature;
            if (result.IsLocked)
            {
                // The locked window shows while the player level is at or below the required
                // level. Example: with required level 7, level 7 still sees the window and level 8
                // starts the expansion.
                if (PlayerProfile.level <= result.Level)
                {
                    var unlockText = Loc.Get("unlockJuiceBarMessage", result.Level);

                    gui.JuiceBarLockedWindow.Show();
                    gui.JuiceBarLockedWindow.Description = unlockText;
                }
                else
                {
                    juiceBarRoomView.StartExpand();
                }
            }
            else if (result.Type == CanUseFeatureResult.ResultType.Pending)
            {
                juiceBarRoomView.StartExpand();
            }
        }


        
        private void OnDrop()
        {
            // The make step waits until the end of the frame inside MakeJuice.
            StartCoroutine(MakeJuice());

        }
        
        public ISkippable GetFirstOrderSkippable()
        {
            // Returns null when there are no orders.
            return logic.Orders.Any() ? logic.Orders.First() : null;
        }
        
        private void OnDragBegin()
        {
            // The index is stored in a static field so OnDragEnd can read it after the drag item
            // is released; it is negative when the item is not found.
            var index = gui.makeJuice.GetIndexOfDraggable(JuiceDragHandler.itemBeingDragged);
            JuiceDragHandler.itemDraggedIndex = index;

            gui.makeJuice.OnDragBegin(index);
            if (index >= 0)
            {
                // The recipe table is indexed with the same index as the recipe views.
                currentRecipe = DataTables.instance.juiceRecipes[index];
                gui.makeJuice.recipeDetails.recipe = currentRecipe; 
                gui.makeJuice.recipeDetails.inStorage = Storage.GetResourcesCount(currentRecipe.id); 
                gui.makeJuice.recipeDetails.juiceName = Storable.Name(currentRecipe.id);
                gui.makeJuice.recipeDetails.time = PrintHelper.GetTimeString(currentRecipe.make_time);

                // The need-marker is hidden during the drag and restored from the logic in
                // OnDragEnd.
                gui.makeJuice.recipes[index].attention = false;
                
                gui.makeJuice.UpdateArrows(logic.Orders);
            }
        }

        private void OnDragEnd()
        {
            int index = JuiceDragHandler.itemDraggedIndex;
            // Out-of-range indexes, including negative ones, skip restoring the marker, but the
            // window's drag state and arrows are still reset.
            if (index >= 0 && index < gui.makeJuice.recipes.Count)
            {
                var availableJuices = logic.availableJuices;
                StorableType juiceType = availableJuices[index];
                gui.makeJuice.recipes[index].attention = logic.IsJuiceNeeded(juiceType);
            }
            gui.makeJuice.OnDragEnd();
            
            gui.makeJuice.UpdateArrows(logic.Orders);
        }

        private void OnRoomActivatedEvent(string roomName)
        {
            if(juiceBarRoomView != null && roomName == juiceBarRoomView.RoomName)
            {
                // Entering the room also refreshes the storage counts in the make-juice window.
                UpdateActorsDisplayMode(roomName);
                OnStorageUpdated();
            }
        }

        private void OnRoomDeactivatedEvent(string roomName)
        {
            if(juiceBarRoomView != null && roomName == juiceBarRoomView.RoomName)
            {
                UpdateActorsDisplayMode(roomName);
                // Leaving the room clears the tree selection and hides the skip panel.
                SelectTree(null);
            }
        }

        /// <summary>
        /// Trees, characters and equipment share one selection: selecting a character or equipment
        /// clears the tree. With no tree selected, SelectTree(null) only requests a HUD update.
        /// </summary>
        private void OnCharacterSelected(Data.Person.Info.IPersonInfo personInfo, bool focus)
        {
            SelectTree(null);
        }

        private void OnEquipmentSelected(int id, Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            SelectTree(null);
        }

        private void OnTreeActorClick(string actorId, PointerEventData eventData)
        {
            IFruitTreeActor treeActor;

            if (actorId != null && actors != null && actors.TryGetValue(actorId, out treeActor))
            {
                // Inside the active room, a click clears character and equipment selection and
                // toggles this tree's selection.
                if(juiceBarRoomView.IsActivated)
                {
                    characterInteractionProvider.SelectCharacter(PersonData.InvalidId);
                    equipmentInteractionProvider.DeselectEquipmentRequest();
                    SelectTree(treeActor);

                    if(!treeActor.unlocked)
                    {
                        // Locked trees that cannot be unlocked show an information dialog with the
                        // required level. Unlockable trees are handled through their overhead
                        // unlock icon instead.
                        if (!treeActor.canUnlock)
                        {
                            gui.confirmWnd.OnCustom(
                                    Loc.Get("JuiceBarUnlockFruitTreeHeader", Loc.Get(string.Format("JuiceBarFruitTree_{0}", treeActor.id))),
                                    Loc.Get("JuiceBarUnlockFruitTreeMessage", treeActor.unlockLevel),
                                    null,
                                    false, null, -1, null
                                    );
                        }
                    }
                }
                else
                {
                    // Outside the room, a tree click moves the camera to the room only when the
                    // feature is usable.
                    if(logic.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse)
                    {
                        clubInteractionProvider.TransitionToRoomRequest(juiceBarRoomView.RoomName);
                    }
                }

            }
        }

        private void KickSelectedJuicer()
        {
            // The selected person is captured when the dialog opens, so the person kicked is the
            // one selected then, even if the selection changes before confirming.
            int personId = characterInteractionProvider.selectedCharacterId;
            gui.confirmWnd.OnCustom(Loc.Get("confirmSkipJuicerHeader"), Loc.Get("confirmSkipJuicerMessage"),  null, true, null, -1, null);
            gui.confirmWnd.OnConfirm = () => 
            {
                if (personId != PersonData.InvalidId)
                    characterInteractionProvider.KickVisitor(personId);
            };
        }
        #endregion

        #region Private Helpers

        private IEnumerator MakeJuice()
        {
            yield return new WaitForEndOfFrame();
            // The view is rebuilt only when Make succeeds, and currentRecipe is cleared either
            // way.
            if(logic.Make(currentRecipe))
                UpdateMakeJuice();
            currentRecipe = null;
        }

        private void UpdateOrders()
        {
            // Orders are recalculated before being passed to the window, so it never receives a
            // stale list.
            logic.CalcOrders();
            gui.makeJuice.Orders = logic.Orders;
        }

        
        private void SelectTree(IFruitTreeActor newSelection, bool canDeselect = true )
        {
            // Cases: the same tree with canDeselect deselects it; the same tree without
            // canDeselect changes nothing; a different tree or null replaces the selection. Every
            // path ends with a HUD update.
            var isSameSelection = newSelection == selectedTree;

            if (selectedTree != null && isSameSelection && canDeselect)
            {
                //Deselect if is same and selected
                if (selectedTree != null)
                {
                    selectedTree.SetSelection(false);
                    selectedTree = null;
                    OnTreeSelectionChanged(selectedTree);
                }
            }
            else if(!isSameSelection)
            {
                if (selectedTree != null)
                {
                    selectedTree.SetSelection(false);
                    IFruitTreeActor prevSelection = selectedTree;
                    // The field is cleared before UpdateTreeUI, so IsTreeSelected returns false
                    // and the old tree's icon loses its front flag.
                    selectedTree = null;
                    UpdateTreeUI(prevSelection);
                }

                if (newSelection != null)
                {
                    newSelection.SetSelection(true);
                    // The field is set before UpdateTreeUI, so the new tree's icon is drawn in
                    // front.
                    selectedTree = newSelection;
                    UpdateTreeUI(newSelection);
                }

                OnTreeSelectionChanged(selectedTree);
            }
            
            gui.hud.RequestUpdateHUD();
        }

        private void OnTreeSelectionChanged(IFruitTreeActor actor)
        {
            // The branch depends on the field, not the argument; every caller passes the field.
            if (selectedTree != null)
            {
                UpdateSkipPanel(actor);
            }
            else
            {
                gui.hud.skipPanel.Hide();
            }
            
        }

        private void UpdateSkipPanel(IFruitTreeActor actor)
        {
            // The panel shows only while the tree is below its fruit maximum and regeneration ends
            // in the future. If the tree has no logic entry, the method returns and leaves the
            // panel unchanged.
            if (actor.numFruits < actor.maxFruits && actor.regenEndNextTime > DateTime.UtcNow)
            {
                FruitTreeLogic fruitTreeLogic;

                if (!logic.FruitTrees.TryGetValue(actor.id, out fruitTreeLogic))
                    return;

                // The callback it receives reports true once this tree is no longer selected.
                gui.hud.skipPanel.Display(fruitTreeLogic, false, () => !IsTreeSelected(actor), skipName: Loc.Get("idGrowingFruit"));
            }
            else
            {
                gui.hud.skipPanel.Hide();
            }
        }

        private void UpdateTreeUI(IFruitTreeActor actor)
        {
            // Four cases: unlocked with fruit shows a count icon that collects; unlocked without
            // fruit removes the icon; locked but unlockable shows the unlock icon; locked and not
            // unlockable removes the icon. Each call builds a new holder.
            if(actor.unlocked)
            {
                if(actor.numFruits > 0)
                {
                    var fruitHolder = new OverheadIconInstanceHolder<SingleActionIcon>(fruitTreeOverheadIconPrefab,
                        null, false);

                    fruitHolder.instance.labelText = actor.numFruits.ToString();
                    fruitHolder.instance.iconSprite = actor.fruitTypeSprite;
                    fruitHolder.instance.onClick.AddListener(
                        () =>
                        {
                            int collectCount = logic.CollectFruitsFromTree(actor.id);
                            // A collect count of zero or less is taken as a full storage and shows
                            // the storage warning.
                            if (collectCount <= 0)
                                playerProfileInteractionProvider.WarnStorageIsFull(true);
                        });
                    fruitHolder.icon.FrontIcon = IsTreeSelected(actor);
                    fruitHolder.icon.worldPositionProvider = new View.Actors.OverheadUI.ActorPositionWorldPositionProvider<string>(actor, unlockedFruitTreeOverheadUIShift, false, true);
                    actor.SetOverheadUIIcon(fruitHolder, true);
                }
                else
                {
                    actor.RemoveOverheadUIIcon();
                }
            }
            else
            {
                if(actor.canUnlock)
                {
                    var unlockHolder = new OverheadIconInstanceHolder<SingleActionIcon>(fruitTreeOverheadIconPrefab,
                        null, false);

                    unlockHolder.instance.labelText = string.Empty;
                    unlockHolder.instance.iconSprite = fruitTreeUnlockAvailableIcon;
                    unlockHolder.instance.onClick.AddListener(
                        () =>
                        {
                            OnUnlockTreeClick(actor);
                        });
                    unlockHolder.icon.FrontIcon = IsTreeSelected(actor);
                    unlockHolder.icon.worldPositionProvider = new View.Actors.OverheadUI.ActorPositionWorldPositionProvider<string>(actor, lockedFruitTreeOverheadUIShift, false, true);
                    actor.SetOverheadUIIcon(unlockHolder, true);
                }
                else
                {
                    actor.RemoveOverheadUIIcon();
                }
            }

        }

        private void OnUnlockTreeClick(IFruitTreeActor actor)
        {
            // The check avoids calling SelectTree with the current tree, which would toggle it
            // off.
            if(selectedTree != actor)
                SelectTree(actor);

            gui.confirmWnd.OnBuyConfirm(
                actor.unlockCost, 
                Loc.Get("JuiceBarUnlockFruitTreeHeader", Loc.Get(string.Format("JuiceBarFruitTree_{0}", actor.id))),
                Loc.Get("JuiceBarUnlockFruitTreeAvailableMessage"),
                actor.fruitTypeSprite
                );

            gui.confirmWnd.OnConfirm = () => 
            {
                // Deselecting first makes the later SelectTree(actor) a fresh selection instead of
                // a toggle-off.
                SelectTree(null);

                // The first attempt runs with false; on failure, the shortage dialog offers the
                // retry with true.
                if(logic.TryUnlockTree(actor.id, false))
                {
                    SelectTree(actor);
                }
                else
                {
                    //Try to unlock with shortage
                    var costShortage = playerProfileInteractionProvider.GetShortageCost(actor.unlockCost.ToItemPrice());
                    if (costShortage != null)
                    {
                        // A coins-only shortage is priced by converting its coin amount with
                        // CurrencyExchange; other shortages use the storage's extra bucks price.
                        // When GetShortageCost returns null, nothing more happens.
                        gui.confirmWithBucks.OnNeedResources2(costShortage, costShortage.IsCoinsOnly() ? CurrencyExchange.CoinsToFitBucks(costShortage.Coins().Amount) : playerProfileInteractionProvider.storage.GetExtraBucksPrice(actor.unlockCost.ToItemPrice()).value, true, true);

                        gui.confirmWithBucks.OnOpenShop = () =>
                        {
                            // The bank opens on coins for a coins-only shortage and on FitBucks
                            // otherwise.
                            if (costShortage.IsCoinsOnly())
                            {
                                WindowWithOptionsRequest.Dispatch(
                                        new WindowTypes.Bank(),
                                        new BankWindowOptions() {Currency = CurrencyType.Coins});
                            }
                            else
                            {
                                WindowWithOptionsRequest.Dispatch(
                                        new WindowTypes.Bank(),
                                        new BankWindowOptions() {Currency = CurrencyType.FitBucks});
                            }
                            
                            
                            Analytics.DetailedGameEvent("Bank Open", "From", "PresentationJuiceBar:UnlockFruitTree");
                        };
                    
                        gui.confirmWithBucks.OnConfirm = () =>
                        {
                            if (logic.TryUnlockTree(actor.id, true))
                            {
                                SelectTree(actor);
                            }
                            else
                            {
                                // If the retry also fails, the bank opens on FitBucks.
                                WindowWithOptionsRequest.Dispatch(
                                        new WindowTypes.Bank(),
                                        new BankWindowOptions() {Currency = CurrencyType.FitBucks});
                                Analytics.DetailedGameEvent("Bank Open", "From", "PresentationJuiceBar:UnlockFruitTree");
                            }
                        };
                    }
                }
            };
        }

        private bool IsTreeSelected(IFruitTreeActor actor)
        {
            return actor == selectedTree;
        }

        private void OnButtonJuiceBarClick()
        {
            // Clicks are ignored while the camera is moving automatically.
            if (CameraController.instance.IsAutoMoving)return;
            
            juiceBarRoomView.StartTransitionToRoom();
        }

        private void OnSkipOrder(int index)
        {
#pragma warning disable 4014
            logic.TrySkipAsync(index);
#pragma warning restore 4014
        }

        private void OnClaimOrder(int index)
        {
            // The claim animation plays only when the logic accepts the claim.
            if (logic.ClaimOrder(index)){
                gui.makeJuice.OnClaimJuice(index);
            }
        }

        private void OnStorageUpdated()
        {
            gui.makeJuice.UpdateStorageInfo(Storage.CountTotal, Storage.Capacity);
        }

        private void OnCameraUnstash()
        {
            WindowRequestSignal.Dispatch(new WindowTypes.Storage());
            // Removes itself so the storage window opens once per storage-button click.
            CameraController.instance.onTransformUnstashComplete -= OnCameraUnstash;
        }
        #endregion

        #region Transition

        /// <summary>
        /// Name of the child under the room's view object that the camera moves to before the
        /// window opens.
        /// </summary>
        private static readonly string uiFocusPointName = "_UI_Focus_Point";

        #region time of jobs!
        /// <summary>
        /// Durations in seconds. The move-in time is also how long the job waits before showing the
        /// window.
        /// </summary>
        [SerializeField]
        [Header("Camera movement")]
        protected float cameraTimeMoveIn;
        [SerializeField]
        protected float cameraTimeMoveOut;
        #endregion
        
        /// <summary>
        /// Non-null while ShowMakeJuiceUIJob is running; ShowMakeJuiceUI reads it to start only one
        /// job.
        /// </summary>
        private IEnumerator showMakeJuiceUIJob;

        public IEnumerator ShowMakeJuiceUIJob()
        {
            // Starts one frame later, then holds the HUD in modal mode during the camera move.
            yield return null;
            gui.hud.modalModeConfirm = true;
            Transform target = juiceBarRoomView.ViewObject.transform.Find(uiFocusPointName);
            if (target != null)
            {
                CameraController.instance.StashCameraTransformAndMoveTo(target.transform.position, target.transform.rotation.eulerAngles, cameraTimeMoveIn, cameraTimeMoveOut);
            }
            // The wait happens even when no focus point was found, and a zero or negative move-in
            // time skips it.
            if (cameraTimeMoveIn > 0)
                yield return new WaitForSeconds(cameraTimeMoveIn);
            gui.hud.modalModeConfirm = false;
            gui.makeJuice.Show();
            showMakeJuiceUIJob = null;
        }
        
       
        #endregion
    }
}
