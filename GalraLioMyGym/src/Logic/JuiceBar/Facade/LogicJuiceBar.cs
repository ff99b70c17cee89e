/*
 * Runs the juice bar's game logic: recipes become timed juice orders paid from the player's
 * resources, finished orders are claimed into storage, fruit trees regrow fruit over time, and
 * juicer visitors drinking at equipment are reported to the presenter and to event listeners.
 * Subscribe loads the recipe table and hooks room-unlock, level-up and character events, and Start
 * resolves the room name that GetCanUseMyFeature uses to gate most actions. All persistent state
 * sits in one JuiceBarSaveModel. OnLoaded wraps its order list and tree dictionary in runtime
 * objects, and OnPostLoad advances their timers by the time spent offline. A per-frame coroutine,
 * started at game start or when the room is unlocked, regrows fruit and schedules saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RoomType = GalraLio.MyGym.Data.Room.RoomType;
using PersonState = GalraLio.MyGym.Data.Person.PersonState;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using Debug = GalraLio.Debug;
using CharacterSwitchExerciseEvent = GalraLio.MyGym.Logic.Persons.Events.CharacterSwitchExerciseEvent;
using CharacterTransferEvent = GalraLio.MyGym.Logic.Persons.Events.CharacterTransferEvent;

namespace GalraLio.MyGym.Logic.JuiceBar.Facade
{
    /// <summary>
    /// Logic component paired with a PresentationJuiceBarBase presenter, and persisted through
    /// IPersistent as a JuiceBarSaveModel.
    /// </summary>
    public class LogicJuiceBar : LogicComponent<PresentationJuiceBarBase, LogicJuiceBar>, IPersistent<JuiceBarSaveModel>
    {
        #region Events
        public event OnJuiceConsumeStarted OnJuiceConsumeStarted;
        public event OnJuiceConsumeEnded OnJuiceConsumeEnded;

        /// <summary>
        /// Raised at the end of AddToOrders, after the new order has been stored and the list
        /// sorted.
        /// </summary>
        public event Action onJuiceAddInOrder;

        /// <summary>
        /// Raised at the end of ClaimOrder, after the reward is given and the order removed.
        /// </summary>
        public event Action onJuiceOrderClaim;
        /// <summary>
        /// Raised by CollectFruitsFromTree with the tree name and the fruit count, only when at
        /// least one fruit was collected.
        /// </summary>
        public event Action<string, int> onFruitCollected;
        #endregion

        #region Fields
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IStorage Storage { get; set; }

        /// <summary>
        /// Lowest unlock level among all juice recipes, set in Subscribe; LINQ Min throws there if
        /// the recipe table is empty.
        /// </summary>
        public int levelMin { get; private set; }

        
        /// <summary>
        /// Runtime wrappers, each built around a JuiceOrder that is also held in data.orders, so
        /// both lists must be changed together.
        /// </summary>
        public List<JuiceOrderLogic> Orders { get; } = new List<JuiceOrderLogic>(16);
        /// <summary>
        /// Keyed by fruit tree definition name and filled only by PrepareTreesData.
        /// </summary>
        public Dictionary<string, FruitTreeLogic> FruitTrees { get; } = new Dictionary<string, FruitTreeLogic>(16);

        /// <summary>
        /// Replaced as a whole by Deserialize and InitDefaultData, so code should reach its lists
        /// through this field rather than keep references to them.
        /// </summary>
        private JuiceBarSaveModel data = new JuiceBarSaveModel();

        private JuiceRecipesTableData[] juiceRecipes;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Builds a new list on every read, so callers such as GetRandomJuices can remove items
        /// without touching any shared state.
        /// </summary>
        public List<StorableType> availableJuices { get => GetAvailableJuices(); }
        public List<StorableType> availableFruits { get => GetAvailableFruits(); }

        /// <summary>
        /// Read from save data and raised by one each time OnOrderSlotUnlockClick succeeds.
        /// </summary>
        public int orderSlotsAvailable { get => data.orderSlotsAvailable; }

        public CanUseFeatureResult CanUseMyFeature { get => GetCanUseMyFeature(); }

        public JuiceQuestManager questManager { get => LogicQuests.juiceQuests; }

        public string RoomName { get => roomName; }

        ISkipSettings cachedJuicerOrderSkipSettings;
        ISkipSettings cachedFruitTreeSkipSettings;

        /// <summary>
        /// Built from balance data on the first read and then reused, so later balance changes are
        /// not seen by this instance.
        /// </summary>
        public ISkipSettings JuicerOrderSkipSettings
        {
            get => cachedJuicerOrderSkipSettings ??
                   (cachedJuicerOrderSkipSettings =
                       new BalanceDataSkipSettings(DataTables.instance.balanceData.JuiceBar
                           .juiceOrderSkipSettings));
        }

        public ISkipSettings FruitTreeSkipSettings
        {
            get => cachedFruitTreeSkipSettings ??
                   (cachedFruitTreeSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData
                       .JuiceBar.fruitTreeSkipSettings));
        }

        private string roomName;


        /// <summary>
        /// Types of the orders whose timer has run down to zero or below, which means they are
        /// ready but not yet claimed.
        /// </summary>
        public List<StorableType> UncollectedJuices =>
            Orders.Where(order => order.Time.SecondsToFinish <= 0f).Select(order => order.Type).ToList();

        public Priority LoadPriority => Priority.Simple;

        #endregion

        protected override void Subscribe(PresentationJuiceBarBase presentationJuiceBar)
        {
            base.Subscribe(presentationJuiceBar);

            juiceRecipes = DataTables.instance.juiceRecipes;
            // Recipes are read here rather than at construction, so levelMin and the juice lists
            // are only valid after Subscribe has run.
            levelMin = juiceRecipes.Min(item => item.level);

            // Every handler added here has a matching removal in Unsubscribe; the two lists must
            // be kept in step.
            RoomManager.OnRoomUnlockComplete += OnRoomUnlockComplete;
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUpEvent;
            StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>.Event += OnCharacterTransferEvent;
            StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Event +=
                OnCharacterSwitchExerciseEvent;
        }

        protected override void Unsubscribe(PresentationJuiceBarBase presentationJuiceBar)
        {
            base.Unsubscribe(presentationJuiceBar);

            RoomManager.OnRoomUnlockComplete -= OnRoomUnlockComplete;
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUpEvent;
            StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>.Event -= OnCharacterTransferEvent;
            StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Event -=
                OnCharacterSwitchExerciseEvent;
        }

        protected override void Start()
        {
            base.Start();
            // GetCanUseMyFeature treats a null name as the room not existing yet.
            roomName = RoomManager.GetRoomNameOfType(RoomType.JuiceBar);
        }

        /// <summary>
        /// Checks in a fixed order: no room gives AvailableForUnlock, a room already expanded gives
        /// CanUse, an unlock skip in progress gives Pending, and otherwise the player's level is
        /// compared with the next expand level.
        /// </summary>
        private CanUseFeatureResult GetCanUseMyFeature()
        {
            if (roomName == null) return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
            var room = RoomManager.Get<JuiceBarRoom>();
            if (room.ExpandLevel != 0)
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);

            var skippable = room.Skippable;
            // A room that is still at expand level 0 with an active skip is taken to be
            // mid-unlock.
            if (skippable != null && skippable.SkipMode != SkipMode.OFF)
            {
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.Pending);
            }

        
            var nextExpandLevel = RoomManager.Get(RoomType.JuiceBar).GetNextExpandLevel();

            // Example: player level 4 and next expand level 5 gives LockedNeededLevel with 5; at
            // level 5 or higher it gives AvailableForUnlock.
            return PlayerProfile.level < nextExpandLevel
                ? new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, nextExpandLevel)
                : new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
        }

        #region Juice
        /// <summary>
        /// Picks juices without replacement. Example: with available [A, B, C] and count 5, it
        /// returns all three in random order and then stops early.
        /// </summary>
        public List<StorableType> GetRandomJuices(int count = 1)
        {
            var juices = availableJuices;

            var result = new List<StorableType>();
            for (int i = 0; i < count; i++)
            {
                if (juices.Count > 0)
                {
                    // The integer overload of Range excludes its upper bound, so the index stays
                    // inside the list.
                    var juice = juices[UnityEngine.Random.Range(0, juices.Count)];
                    result.Add(juice);
                    juices.Remove(juice);
                }
                else
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// True when active quests ask for more of this juice than the player holds plus what is
        /// already being made. Example: quests need 3, storage holds 1 and 1 order is queued, so 3
        /// &gt; 2 and the result is true.
        /// </summary>
        public bool IsJuiceNeeded(StorableType juiceId)
        {
            int oApple = Storage.GetResourcesCount(juiceId);
            int qApple = questManager.CountJuiceInQuests(juiceId);
            int oaApple = Orders.Count(o => o.Type == juiceId);

            return qApple > (oApple + oaApple);
        }

        /// <summary>
        /// Fails without spending anything when the recipe is null or every order slot is taken.
        /// When the cost cannot be covered, it passes the recipe to the presenter's shortage
        /// purchase flow and returns false, so the order is only queued if that flow succeeds.
        /// </summary>
        public bool Make(JuiceRecipesTableData recipe)
        {
            if (recipe == null)
            {
                Debug.LogError("recipe is NULL");
                return false;
            }

            if (Orders.Count >= data.orderSlotsAvailable)
                return false;

            var cost = recipe.cost;

            if (PlayerProfile.CanSpend(cost.ToItemPrice()))
            {
                // Payment happens before AddToOrders, so a queued order has always been paid for
                // by the time it appears.
                PlayerProfile.SpendMoney(cost.ToItemPrice(),
                    new SpendingInfo("Juice", recipe.loc_id));
            }
            else
            {
                presenter.BuyShortageOfFruits(recipe);
                return false;
            }

            AddToOrders(recipe);

            return true;
        }
        
        /// <summary>
        /// Pays the bucks price that Storage quotes for the whole recipe cost, grants the missing
        /// resources as a reward, spends the full recipe cost, and then queues the order. If the
        /// bucks payment fails, nothing is granted and false is returned.
        /// </summary>
        public bool BuyShortageOfFruits(JuiceRecipesTableData recipe)
        {
            var cost = recipe.cost;
            
            var priceShortage = PlayerProfile.GetPriceShortage(cost.ToItemPrice());
            var buxCost = Storage.GetExtraBucksPrice(cost.ToItemPrice());
        
            if (PlayerProfile.SpendMoney(buxCost.ToItemPrice(),new SpendingInfo("Fruits", "BuyWithBucks")))
            {
                PlayerProfile.AddPriceAsReward(priceShortage,new SpendingInfo("Fruits", "BuyWithBucks"),true);
           
                var spend =PlayerProfile.SpendMoney(cost.ToItemPrice(),
                    new SpendingInfo("Juice", recipe.loc_id));
                AddToOrders(recipe);

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Does nothing while any tutorial is running. The analytics id names the slot being
        /// bought: with 3 slots it is "Slot_4".
        /// </summary>
        public void OnOrderSlotUnlockClick()
        {
            if(LogicTutorial.IsAnyTutorialRunning)
                return;
        
            var price = new Cost(Cost.CostType.BucksOnly, GetOrderUnlockCost()).ToItemPrice();

            if (PlayerProfile.SpendMoney(price,
                new SpendingInfo("JuiceBarSlot", "Slot_" + (orderSlotsAvailable + 1))))
            {
                data.orderSlotsAvailable++;
                // The presenter refreshes its make-juice view so the new slot shows up.
                presenter.UpdateMakeJuice();
            }
        }

        /// <summary>
        /// Finds the order by reference; an order that is not in the list gives false without
        /// calling the index overload.
        /// </summary>
        public bool ClaimOrder(JuiceOrderLogic juiceOrderLogic)
        {
            var idx = Orders.IndexOf(juiceOrderLogic);
            return idx >= 0 && ClaimOrder(idx);
        }

        /// <summary>
        /// Returns null instead of a task when the index is past the end or the order has no timer,
        /// so callers must check for null before awaiting.
        /// </summary>
        public Task<SkipResult> TrySkipAsync(int index)
        {
            return index >= Orders.Count || Orders[index].Time == null ? null : Orders[index].TrySkipAsync(null);
        }

        /// <summary>
        /// Outside tutorials a full storage blocks the claim and broadcasts StorageIsFull; during a
        /// tutorial the claim goes ahead even when storage is full.
        /// </summary>
        public bool ClaimOrder(int idx)
        {
            if (Storage.IsFull && !LogicTutorial.IsAnyTutorialRunning)
            {
                StaticEvent<StorageIsFull.Delegate, bool>.Send(true);
                return false;
            }

            if (idx >= Orders.Count)
                return false;

            
            var juice = Orders[idx];
            // Claiming before completion moves every order forward by the claimed order's
            // remaining time. Example: orders due in 10s and 40s; claiming the first moves them to
            // 0s and 30s, so the gap between them is kept.
            if (juice.Time != null)
            {
                var secondsToFinish = juice.Time.SecondsToFinish;
                foreach (var j in Orders)
                    j.Time.FastForward(secondsToFinish);
            }
            else
            {
                return false;
            }

            // The player receives one unit of the juice type, and then the MakeJuice achievement
            // event is sent for it.
            Rewarder.GiveReward(new ResourcesReward(juice.Type, 1, new SpendingInfo("Juice", "ClaimOrder")));

            StaticEvent<Achievements.MakeJuice.Delegate, StorableType>.Send(juice.Type);
         
            // The runtime entry is removed first, and then Cleanup is given the saved order list
            // that this order wraps.
            Orders.RemoveAt(idx);
            juice.Cleanup(this.data.orders);
            onJuiceOrderClaim?.Invoke();
            return true;
        }

        /// <summary>
        /// Counts juicer visitors in this room who are not leaving or dead and not in the queue; it
        /// is 0 unless the feature is usable.
        /// </summary>
        public int GetEnteredClientsCount()
        {
            return this.CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse
                ? 0
                : this.PersonManager.persons.Values.Count(x =>
                    x is PersonJuicer && x.roomName == this.roomName && x.isNotLeavingOrDead &&
                    x.state != PersonState.InQueue);
        }

        /// <summary>
        /// Same as GetEnteredClientsCount but also counts queued visitors.
        /// </summary>
        public int GetCurrentClientsCount()
        {
            return this.CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse
                ? 0
                : this.PersonManager.persons.Values.Count(x =>
                    x is PersonJuicer && x.roomName == this.roomName && x.isNotLeavingOrDead);
        }

        /// <summary>
        /// Capacity is the number of juice bar equipment items that meet their level requirement
        /// and could be used.
        /// </summary>
        public int GetMaxClientsCount()
        {
            return this.CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse
                ? 0
                : this.EquipmentManager.Equipments.Values.Count(x =>
                    x.roomName == RoomType.JuiceBar && x.meetsLevelRequirement &&
                    x.isPotentiallyAvailableForUse);
        }
        #endregion Juice

        #region Fruits

        /// <summary>
        /// Returns false when the feature is not usable; when the tree name is unknown it also logs
        /// a warning.
        /// </summary>
        public bool TryUnlockTree(string fruitTreeName, bool spendBucksIfNecessary)
        {
            if (CanUseMyFeature.CanUse)
            {
                if (FruitTrees.TryGetValue(fruitTreeName, out var fruitTreeLogic))
                    return fruitTreeLogic.TryToUnlock(spendBucksIfNecessary);
                else
                {
                    Debug.LogWarningFormat("Logic error: Cannot find Fruit tree (or its definition) with name '{0}'.", fruitTreeName);    
                }
            }

            return false;
        }

        /// <summary>
        /// Returns -1 when the feature is not usable or the tree is unknown, which callers can tell
        /// apart from 0 fruits collected.
        /// </summary>
        public int CollectFruitsFromTree(string fruitTreeName)
        {
            if (CanUseMyFeature.CanUse &&
                FruitTrees.TryGetValue(fruitTreeName, out var fruitTreeLogic))
            {
                var fruitsCollected = fruitTreeLogic.CollectFruits();
                if (fruitsCollected > 0) onFruitCollected?.Invoke(fruitTreeName, fruitsCollected);
                return fruitsCollected;
            }

            return -1;
        }
        #endregion Fruits

        #region Order
        /// <summary>
        /// Scans the remaining times once and sorts only when a time is lower than the one before
        /// it, or when a finished order comes before an unfinished one. Example: [5, 3] and [0, 8]
        /// both trigger a sort, while [2, 8] does not.
        /// </summary>
        public void CalcOrders()
        {
            if (Orders.Count < 1)
                return;

            var needSort = false;
            float lastTime = Orders[0].Time.SecondsToFinish;
            foreach (var juice in Orders)
            {
                if (lastTime > juice.Time.SecondsToFinish || (lastTime <= 0f && juice.Time.SecondsToFinish > 0f))
                {
                    needSort = true;
                    break;
                }

                lastTime = juice.Time.SecondsToFinish;
            }

            if (needSort) Orders.InsertionSort();
        }

        /// <summary>
        /// Price in bucks is max(1, slots - 1) × 15. Example: 1 or 2 slots cost 15 for the next
        /// slot, and 4 slots cost 45.
        /// </summary>
        public int GetOrderUnlockCost()
        {
            var lastSlot = UnityEngine.Mathf.Max(1, orderSlotsAvailable - 1);
            
            var result = lastSlot * 15;

            return result;
        }

        #endregion Order

        public void SelectFruitTreeByIndex(int index)
        {
            presenter.SelectFruitTreeByIndex(index);
        }

        public void ShowMakeJuiceUI()
        {
            presenter.ShowMakeJuiceUI();
        }

        /// <summary>
        /// Keeps the given model as it is and reports false for null; OnLoaded later replaces a
        /// null model with an empty one.
        /// </summary>
        bool IPersistent<JuiceBarSaveModel>.Deserialize(JuiceBarSaveModel obj)
        {
            this.data = obj;
            return data != null;
        }

        JuiceBarSaveModel IPersistent<JuiceBarSaveModel>.Serialize()
        {
            return data;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.InitDefaultData()
        {
            data = new JuiceBarSaveModel();
        }

        /// <summary>
        /// Fills in a missing model, list or dictionary, wraps each saved order in an injected
        /// runtime order, and sorts them. Trees are only built here when the load succeeded.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (data == null) data = new JuiceBarSaveModel();

            if (data.fruitTrees == null) data.fruitTrees = new Dictionary<string, FruitTree>(8);
            if (data.orders == null) data.orders = new List<JuiceOrder>(16);

            // Create runtime orders class
            foreach (var order in data.orders)
            {
                var jo = new JuiceOrderLogic(order);
                Binder.injector.Inject(jo);
                Orders.Add(jo);
            }

            if (Orders.Count > 0)
                Orders.InsertionSort();

            if (success)
            {
                PrepareTreesData();
            }
        }

        /// <summary>
        /// Advances each order's timer by the seconds spent offline, skipping orders with no timer.
        /// Example: after 90s offline, an order with 60s left is finished. Tree timers are then
        /// updated in the same way.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (var o in Orders)
            {
                o.Time?.FastForward((float) timePassedSinceSave.TotalSeconds);
            }

            UpdateTreesTimersAfterLoad(timePassedSinceSave);
        }

        /// <summary>
        /// No orders are rebuilt on this path; only the fruit tree wrappers are created.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            if (data == null) data = new JuiceBarSaveModel();
            PrepareTreesData();
        }

        /// <summary>
        /// Matches by comparing the enum's name with the stored room name. On a match it unlocks or
        /// refreshes the trees, logs an analytics event, and starts fruit regeneration.
        /// </summary>
        private void OnRoomUnlockComplete(RoomType roomName)
        {
            if (roomName.ToString() == this.roomName)
            {
                foreach (var fruitTree in FruitTrees.Values)
                    fruitTree.AutoUnlockOrUpdate();

                Analytics.GameEvent($"Unlock {roomName.ToString()}",
                    new GameEventParam("Level", this.PlayerProfile.level));

                Coroutiner.StartCoroutine(RegenFruitsJob());
            }
        }

        /// <summary>
        /// Sends each tree's state to the presenter, resumes drinking visuals for juicers already
        /// working out on their quest's drinking exercise, and starts fruit regeneration if the
        /// feature is usable.
        /// </summary>
        public override void OnGameStarted(global::Logic.FacadesBase.GameStartedData startedData)
        {
            var canUseFeature = CanUseMyFeature.CanUse;

            foreach (var fruitTree in FruitTrees.Values)
            {
                var def = fruitTree.Definition;
                // A tree is shown as unlockable when it is locked, the feature is usable, and its
                // unlock level is not above the player's level.
                presenter.InitTree(def.name, fruitTree.Unlocked, !fruitTree.Unlocked && canUseFeature &&
                                                     !(def.unlockLevel > this.PlayerProfile.level),
                    def.unlockLevel, def.Cost, fruitTree.NumFruits, def.maxFruits, def.regenTime,
                    TimeSpan.FromSeconds(fruitTree.RegenNextTimeLeft));
            }

            var persons = PersonManager.persons;
            foreach (var person in persons.Values)
            {
                if (person is PersonJuicer && person.state == PersonState.Workout)
                {
                    var juicer = person as PersonJuicer;
                    var juiceQuest = juicer.juiceQuest;
                    if (juiceQuest != null)
                    {
                        var exerciseId = person.workoutExercise.id;
                        if (juiceQuest.ExerciseId == exerciseId)
                        {
                            StartJuiceConsume(juicer);
                        }
                    }
                }
            }

            if (canUseFeature)
            {
                Coroutiner.StartCoroutine(RegenFruitsJob());
            }
        }

        /// <summary>
        /// Trees are only re-checked on level-up once the juice bar itself is usable.
        /// </summary>
        private void OnLevelUpEvent(int level)
        {
            if (CanUseMyFeature.CanUse)
            {
                foreach (var fruitTree in FruitTrees.Values)
                    fruitTree.AutoUnlockOrUpdate();
            }
        }

        private void OnCharacterTransferEvent(Person person, RoomType roomName)
        {
            if (person is PersonJuicer && roomName.ToString() == this.roomName)
            {
                // Only the game presenter type reacts to juicer transfers; any other presenter is
                // skipped by the null-conditional call.
                var pr = presenter as PresentationJuiceBarGame;
                pr?.OnJuicerTransfer(person.id);
            }
        }

        /// <summary>
        /// For a juicer with a quest, switching to the quest's drinking exercise starts
        /// consumption, and switching to its completion exercise ends it, but only when the person
        /// has workout equipment.
        /// </summary>
        private void OnCharacterSwitchExerciseEvent(Person person, Exercise exercise, float speed)
        {
            if (person is PersonJuicer)
            {
                var juicer = person as PersonJuicer;
                var juiceQuest = juicer.juiceQuest;
                if (juiceQuest != null)
                {
                    var exerciseId = person.workoutExercise.id;
                    if (juiceQuest.ExerciseId == exerciseId)
                    {
                        StartJuiceConsume(juicer);
                    }
                    else if (juiceQuest.ExerciseCompleteId == exerciseId)
                    {
                        var equipment = person.workoutEquipment;
                        if (equipment != null)
                        {
                            EndJuiceConsume(juicer, equipment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one runtime tree for each definition, reusing saved state when it exists and
        /// otherwise adding a new saved entry, so the save model gains an entry for any new
        /// definition. Each tree is injected and hooked to OnFruitTreeUpdated.
        /// </summary>
        private void PrepareTreesData()
        {
            if (data.fruitTrees == null) data.fruitTrees = new Dictionary<string, FruitTree>(16);

            foreach (var def in DataTables.instance.fruitTrees)
            {
                if (!data.fruitTrees.TryGetValue(def.name, out var saveData)) // if not found
                {
                    saveData = new FruitTree();
                    data.fruitTrees.Add(def.name, saveData);
                }

                var fruitTree = new FruitTreeLogic(saveData, def);
                Binder.injector.Inject(fruitTree);
                fruitTree.OnFruitTreeUpdated += OnFruitTreeUpdated;
                FruitTrees.Add(def.name, fruitTree);
            }
        }

        private void UpdateTreesTimersAfterLoad(TimeSpan timePassedSinceSave)
        {
            foreach (var fruitTree in FruitTrees.Values)
                fruitTree.UpdateTimerAfterLoad(timePassedSinceSave);
        }

        /// <summary>
        /// Waits one frame and then, every frame with no exit condition, updates each tree and asks
        /// for a save on the same frame whenever a tree reports a change.
        /// </summary>
        private IEnumerator RegenFruitsJob()
        {
            yield return null;

            while (true)
            {
                foreach (var fruitTree in FruitTrees.Values)
                {
                    if (fruitTree.UpdateTimerAndFruits())
                        ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                }

                yield return null; // Wait for a frame
            }
        }

        /// <summary>
        /// The index follows the definition table's order, not FruitTrees. An out-of-range index
        /// logs an error and returns false, and a tree that is missing or locked also gives false.
        /// </summary>
        public bool IsTreeAvailable(int idx)
        {
            var definitions = DataTables.instance.fruitTrees;
            if (idx < definitions.Length)
            {
                var fruitTreeDef = definitions[idx];
                return FruitTrees.TryGetValue(fruitTreeDef.name, out var fruitTree) && fruitTree.Unlocked;
            }

            Debug.LogError("IsTreeAvailable : wrong idx");
            return false;
        }

        private void OnFruitTreeUpdated(FruitTreeLogic fruitTreeLogic)
        {
            var fruitTreeDef = fruitTreeLogic.Definition;
            // Uses the same unlockable rule as OnGameStarted, so both views agree.
            presenter.UpdateFruitTree(fruitTreeDef.name, fruitTreeLogic.Unlocked,
                !fruitTreeLogic.Unlocked && CanUseMyFeature.CanUse && !(fruitTreeDef.unlockLevel > this.PlayerProfile.level),
                fruitTreeLogic.NumFruits, fruitTreeDef.regenTime, TimeSpan.FromSeconds(fruitTreeLogic.RegenNextTimeLeft));
        }

        /// <summary>
        /// Uses only the first objective's juice; the presenter is notified before the event
        /// subscribers.
        /// </summary>
        private void StartJuiceConsume(PersonJuicer juicer)
        {
            var juiceQuest = juicer.juiceQuest;
            if (juiceQuest != null && juiceQuest.Objectives != null && juiceQuest.ObjectivesCount > 0)
            {
                presenter.OnJuiceConsumeStarted(juicer.id, juicer.workoutEquipmentId,
                    juiceQuest.Objectives[0].Juice);
                OnJuiceConsumeStarted?.Invoke(juicer.id, juicer.workoutEquipmentId,
                    juiceQuest.Objectives[0].Juice);
            }
        }

        /// <summary>
        /// Notifies only when the quest has at least one objective, passing the equipment the
        /// juicer is on.
        /// </summary>
        private void EndJuiceConsume(PersonJuicer juicer, Equipment equipment)
        {
            var juiceQuest = juicer.juiceQuest;
            if (juiceQuest?.Objectives != null && juiceQuest.Objectives.Count > 0)
            {
                presenter.OnJuiceConsumeEnded(juicer.id, equipment.id);
                OnJuiceConsumeEnded?.Invoke(juicer.id, equipment.id);
            }
        }

        private void AddToOrders(JuiceRecipesTableData recipe)
        {
            Analytics.GameEvent("Make Juice",
                new GameEventParam("Level", this.PlayerProfile.level),
                new GameEventParam("Juice Name", recipe.loc_id));

            // New orders are chained after the latest one. Example: the latest order has 30s left
            // and the recipe takes 20s, so the new order gets 50s and finishes after it.
            var lastOrderTime = Orders.Count > 0 ? Orders.Max(s => s.Time).TimeSpan : TimeSpan.Zero;
            var newOrder = new JuiceOrder(recipe.id, recipe.make_time + lastOrderTime);
            // The saved entry is added before the runtime wrapper, so both lists stay matched for
            // Cleanup and for save and load.
            data.orders.Add(newOrder);
            JuiceOrderLogic juiceOrderLogic = new JuiceOrderLogic(newOrder);
            Binder.injector.Inject(juiceOrderLogic);
            Orders.Add(juiceOrderLogic);
            Orders.Sort();
            onJuiceAddInOrder?.Invoke();
        }
        /// <summary>
        /// While the juice bar tutorial runs, only apple juice is offered; otherwise every recipe
        /// at or below the player's level is included.
        /// </summary>
        private List<StorableType> GetAvailableJuices()
        {
            if (LogicTutorial.IsTutorialRunning<JuiceBarTutorialSequence>())
            {
                return new List<StorableType>() {Storable.OfType<AppleJuice>()};
            }

            var juices = juiceRecipes.Where(item => item.level <= this.PlayerProfile.level)
                .Select(item => item.id).ToList();

            return juices;
        }

        /// <summary>
        /// Collects each ingredient key from the recipes unlocked at the player's level; the
        /// HashSet drops duplicates, and the order of the result is not specified.
        /// </summary>
        private List<StorableType> GetAvailableFruits()
        {
            var fruitList = new HashSet<StorableType>();
                var avJuices= juiceRecipes.Where(item => item.level <= this.PlayerProfile.level);

                foreach (var juice in avJuices)
                {
                    foreach (var ingredient in juice.ingredients)
                    {
                        StorableType storable = ingredient.Key;
                        fruitList.Add(storable);
                    }
                }
           
            
            var result = fruitList.ToList();
            
            return result;
        }
    }
}
