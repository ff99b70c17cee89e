/*
 * Runs the juice bar feature: it holds one saved data object with the juice order queue, the
 * number of unlocked order slots and the state of each fruit tree, and reports changes to the
 * presentation layer through Presenter. Making a juice spends the recipe cost and queues an order
 * whose timer runs past every order already queued. Claiming an order moves all order timers
 * forward by the claimed order's remaining time and adds the juice to storage. Fruit trees unlock
 * by level and cost and refill through one countdown per tree, which a per-frame coroutine turns
 * into fruit. After a load, saved timers are fast-forwarded by the offline time. Subscribe must
 * run first, since it caches the recipe table the getters read.
 */
#region usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LZ4;
using Newtonsoft.Json;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.AssetsManaging;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Helpers;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Core.Utils;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace GalraLio.MyGym.Logic.JuiceBar.Facade
{
    public class LogicJuiceBar : LogicComponent<PresentationJuiceBarBase, LogicJuiceBar>, IPersistent
    {
        public event OnJuicerTransfer OnJuicerTransfer;
        public event OnJuiceConsumeStarted OnJuiceConsumeStarted;
        public event OnJuiceConsumeEnded OnJuiceConsumeEnded;
        /// <summary>
        /// Raised at the end of AddToOrders, after the new order is added and the queue is sorted.
        /// </summary>
        public event Action onJuiceAddInOrder;
        /// <summary>
        /// Raised at the end of the private ClaimOrder, after the claimed order has left the queue.
        /// </summary>
        public event Action onJuiceOrderClaim;
        public event Action<string, int> onFruitCollected; // arg is Fruit Tree Name and Count of collected fruits

        /// <summary>
        /// Name and type this component reports through IPersistent for its saved
        /// JuiceBarPersistentData.
        /// </summary>
        public string propertyName
        {
            get { return "JuiceBarData"; }
        }

        public Type propertyType
        {
            get { return typeof (JuiceBarPersistentData); }
        }

        /// <summary>
        /// Lowest recipe level in the table, set in Subscribe, so it reads 0 until then.
        /// </summary>
        public int levelMin { get; private set; }

        /// <summary>
        /// All saved state lives here. Deserialize and InitDefaultData replace it, and OnLoaded and
        /// OnLoadSkipped repair missing parts.
        /// </summary>
        private JuiceBarPersistentData data = new JuiceBarPersistentData();
        /// <summary>
        /// Cached in Subscribe. GetAvailableJuices, GetAvailableFruits and levelMin all depend on
        /// Subscribe having run.
        /// </summary>
        private JuiceRecipesTableData[] juiceRecipes;

        #region public getters

        /// <summary>
        /// Builds a new list on every read. GetRandomJuices removes entries from its copy without
        /// touching anything else.
        /// </summary>
        public List<ResourceType> availableJuices
        {
            get { return GetAvailableJuices(); }
        }

        public List<ResourceType> availableFruits
        {
            get { return GetAvailableFruits(); }
        }

        /// <summary>
        /// Returns the live saved list, so any change made through it changes what gets saved.
        /// </summary>
        public List<JuiceOrder> orders
        {
            get { return data.orders; }
        }

        public int orderSlotsAvailable
        {
            get { return data.orderSlotsAvailable; }
        }

        public CanUseFeatureResult canUseMyFeature
        {
            get { return GetCanUseMyFeature(); }
        }

        public JuiceQuestManager questManager
        {
            get { return gameCore.quests.juiceQuests; }
        }

        /// <summary>
        /// Builds a new dictionary on every read, so adding or removing keys in it leaves the saved
        /// tree map unchanged.
        /// </summary>
        public Dictionary<string, FruitTree> Trees
        {
            get { return data.fruitTrees.ToDictionary(pair => pair.Key, pair => pair.Value); }
        }

        /// <summary>
        /// Ids of orders whose timers have reached zero, in queue order. A juice made twice and
        /// ready twice appears twice.
        /// </summary>
        public List<ResourceType> UncollectedJuices
        {
            get
            {
                return orders
                    .Where(order => order.time.secondsToFinish <= 0f)
                    .Select(order => order.id)
                    .ToList();
            }
        }

        public Priority LoadPriority { get { return Priority.Simple; } }

        #endregion

        #region protected

        /// <summary>
        /// Caches the recipe table, computes levelMin and hooks the handlers that Unsubscribe
        /// removes. The two lists must stay in step, or a removed instance keeps handling events.
        /// </summary>
        protected override void Subscribe(PresentationJuiceBarBase presentationJuiceBar)
        {
            base.Subscribe(presentationJuiceBar);
            juiceRecipes = DataTables.instance.juiceRecipes;
            // LINQ Min throws on an empty sequence, so the recipe table must have at least one
            // row.
            levelMin = juiceRecipes.Min(item => item.level);
            
            gameCore.onGameStarted += OnGameStarted;
            gameCore.roomManager.onRoomUnlockComplete += OnRoomUnlockComplete;
            
            // These static events are shared process-wide and do not go away with the presenter.
            // Only the matching removal in Unsubscribe detaches them.
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUpEvent;
            StaticEvent<CharacterTransferEvent.Delegate, Person, string>.Event += OnCharacterTransferEvent;
            StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Event += OnCharacterSwitchExerciseEvent;
        }

        protected override void Unsubscribe(PresentationJuiceBarBase presentationJuiceBar)
        {
            base.Unsubscribe(presentationJuiceBar);
            
            gameCore.onGameStarted -= OnGameStarted;
            gameCore.roomManager.onRoomUnlockComplete -= OnRoomUnlockComplete;

            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUpEvent;
            StaticEvent<CharacterTransferEvent.Delegate, Person, string>.Event -= OnCharacterTransferEvent;
            StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Event -= OnCharacterSwitchExerciseEvent;
        }
        #endregion

        #region public method

        /// <summary>
        /// Derives the state from the juice bar room. With no room of that type the result is
        /// AvailableForUnlock. At expand stage 0 it is Pending while an unlock timer runs, and
        /// otherwise depends on level. Any other stage gives CanUse. Example: stage 0, no timer,
        /// player level 4, next expand level 6 gives LockedNeededLevel with 6.
        /// </summary>
        public CanUseFeatureResult GetCanUseMyFeature()
        {
            string roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar);
            if (roomName == null)
            {
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
            }
            int roomState = gameCore.roomManager.GetRoomExpandStage(roomName);
            if (roomState == 0)
            {
                TimerFloat unlockTimer = gameCore.roomManager.GetUnlockTimer(roomName);
                if (unlockTimer != null)
                {
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.Pending);
                }
                int nextExpandUnlockLevel = gameCore.roomManager.GetNextExpandUnlockLevel(roomName);
                // A level at or above the next expand level counts as unlockable. A lower
                // level reports LockedNeededLevel with that level.
                return gameCore.playerProfile.level >= nextExpandUnlockLevel ? new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock) : new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, nextExpandUnlockLevel);
            }
            return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
        }

        /// <summary>
        /// Draws up to count juices without replacement from the available list. Example: 3
        /// available and count 5 returns all 3 in random order. A count of zero or less returns an
        /// empty list.
        /// </summary>
        public List<ResourceType> GetRandomJuices(int count = 1)
        {
            List<ResourceType> availableJuices = this.availableJuices;
            List<ResourceType> juices = new List<ResourceType>();

            for (int i = 0; i < count; i++)
            {
                if (availableJuices.Count > 0)
                {
                    // Unity's integer Random.Range excludes the upper bound, so the index always
                    // stays inside the list.
                    ResourceType juice = availableJuices[Random.Range(0, availableJuices.Count)];
                    juices.Add(juice);
                    // Removing the picked juice from the local copy keeps it from being drawn
                    // twice.
                    availableJuices.Remove(juice);
                }
                else
                {
                    return juices;
                }
            }
            return juices;
        }

        //if player does not have the resource and the resource is not already in orders then that resource is needed
        public bool IsJuiceNeeded(ResourceType juiceId)
        {
            // Example: quests need 3, storage holds 1 and 1 is queued, so 3 > 2 and the juice is
            // needed. With 2 queued it is not.
            int numJuiceInMachineInventory = playerProfile.storage.GetResourcesCount(juiceId);
            int numJuiceInQuests = questManager.CountJuiceInQuests(juiceId);
            int numJuiceInOrders = CountJuiceInOrders(juiceId);
            return numJuiceInQuests > (numJuiceInMachineInventory + numJuiceInOrders);
        }

        /// <summary>
        /// Counts every queued order for the juice, ready or not. Each order stands for one unit.
        /// </summary>
        private int CountJuiceInOrders(ResourceType juiceId)
        {
            int numInOrders = 0;
            foreach (JuiceOrder order in orders)
            {
                if (order.id == juiceId)
                {
                    numInOrders += 1;
                }
            }
            return numInOrders;
        }

        /// <summary>
        /// Returns false with no side effects for a null recipe or a full queue. If the cost is
        /// affordable it is spent and the order queued. Otherwise the recipe goes to
        /// Presenter.BuyShortageOfFruits and the call returns false.
        /// </summary>
        public bool Make(JuiceRecipesTableData recipe)
        {
            if (recipe == null)
            {
                Debug.LogError("recipe is NULL");
                return false;
            }

            // The slot check comes before any spending, so a full queue never charges the player.
            if (orders.Count >= data.orderSlotsAvailable) return false;

            Cost cost = recipe.cost;
            if (playerProfile.CanSpend(cost))
            {
                playerProfile.SpendMoney(cost, new MoneyInfo("Juice", recipe.loc_id));

                AddToOrders(recipe);

                return true;
            }
            Presenter.BuyShortageOfFruits(recipe);
            return false;
        }

        /// <summary>
        /// Prices only the missing part of the recipe cost in bucks and pays that first. It then
        /// grants the missing resources, spends the full recipe cost and queues the order. Returns
        /// false, with nothing changed, when the bucks payment fails.
        /// </summary>
        public bool BuyShortageOfFruits(JuiceRecipesTableData recipe)
        {
            Cost cost = recipe.cost;

            Cost shortage = playerProfile.GetShortageCost(cost);
            Cost shortageBuckCost = playerProfile.storage.GetExtraBucksPrice(shortage, null, true);
            bool spendBuck = playerProfile.SpendMoney(shortageBuckCost, new MoneyInfo("Fruits", "BuyWithBucks"));
            if (spendBuck)
            {
                // The shortage must be granted before the full cost is spent, so the spend can
                // cover the whole recipe.
                playerProfile.AddReward(shortage, new MoneyInfo("Fruits", "BuyWithBucks"));
                bool spendFruits = playerProfile.SpendMoney(cost, new MoneyInfo("Juice", recipe.loc_id));
                AddToOrders(recipe);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing while any tutorial runs. The analytics label names the slot being bought,
        /// so with 3 slots it reads "Slot_4".
        /// </summary>
        public void OnOrderSlotUnlockClick()
        {
			if (gameCore.quests.tutorial.isAnyTutorialRunning)
				return;

            Cost cost = new Cost(Cost.CostType.BucksOnly, GetOrderUnlockCost());
            if (playerProfile.SpendMoney(cost, new MoneyInfo("JuiceBarSlot", "Slot_" + (data.orderSlotsAvailable + 1))))
            {
                // The slot count rises only after the payment succeeds. The next unlock price is
                // then read from the new count.
                data.orderSlotsAvailable++;
                Presenter.UpdateMakeJuice();
            }
        }

        /// <summary>
        /// The storage-full check is skipped during tutorials. An order with a positive skip cost
        /// is claimed only after that cost is paid in bucks. A cost of zero or less claims it at
        /// once. Returns true only when the order was claimed.
        /// </summary>
        public bool ClaimOrder(int idx)
        {
            if (playerProfile.storage.isFull && !gameCore.quests.tutorial.isAnyTutorialRunning)
            {
                Presenter.GetPlayerProfileInteractionProvider().WarnStorageIsFull(true);
                return false;
            }

            if (idx < orders.Count)
            {
                JuiceOrder order = orders[idx];
                // The cast drops the fraction, so 12.7 seconds left is priced as 12.
                int cost = GetOrderSkipCost((int) order.time.secondsToFinish);
                if (cost > 0)
                {
                    Cost orderCost = new Cost(Cost.CostType.BucksOnly, cost);
                    if (playerProfile.SpendMoney(orderCost, new MoneyInfo("Skip", "JuiceOrder")))
                    {
                        ClaimOrder(order);
                        return true;
                    }
                }
                else
                {
                    ClaimOrder(order);
                    return true;
                }
            }
            else
            {
                Debug.LogError("LogicJuiceBar : OnOrderBtnClick wrong idx " + idx);
            }
            return false;
        }

        /// <summary>
        /// Counts juicers in the juice bar room that are not leaving or dead, leaving out those
        /// still in queue. GetCurrentClientsCount counts queued ones too. Each of the three
        /// counters returns 0 unless the feature state is CanUse.
        /// </summary>
        public int GetEnteredClientsCount()
        {
            CanUseFeatureResult featureResult = canUseMyFeature;
            if (featureResult.type == CanUseFeatureResult.ResultType.CanUse)
            {
                string roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar);
                return gameCore.personManager.persons.Values.Count(x => x is PersonJuicer && x.roomName == roomName && x.isNotLeavingOrDead && x.state != PersonState.InQueue);
            }
            return 0;
        }

        public int GetCurrentClientsCount()
        {
            CanUseFeatureResult featureResult = canUseMyFeature;
            if (featureResult.type == CanUseFeatureResult.ResultType.CanUse)
            {
                string roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar);
                return gameCore.personManager.persons.Values.Count(x => x is PersonJuicer && x.roomName == roomName && x.isNotLeavingOrDead);
            }
            return 0;
        }

        /// <summary>
        /// Capacity is the number of equipment pieces in the juice bar room that meet their level
        /// requirement and are potentially usable.
        /// </summary>
        public int GetMaxClientsCount()
        {
            CanUseFeatureResult featureResult = canUseMyFeature;
            if (featureResult.type == CanUseFeatureResult.ResultType.CanUse)
            {
                string roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar);
                int currentLevel = gameCore.playerProfile.level;
                IEnumerable<Equipment> equipmentList = gameCore.equipmentManager.equipment.Values;
                return equipmentList.Count(x => x.roomName == roomName && x.meetsLevelRequirement && x.isPotentiallyAvailableForUse);
            }
            return 0;
        }

        /// <summary>
        /// Needs a usable juice bar, a saved entry and a table definition for the name, a locked
        /// tree, and a player level at or above the unlock level. A free cost unlocks without
        /// spending. Otherwise SpendMoney gets spendBucksIfNecessary. Each failed check logs. A
        /// failed payment returns false silently.
        /// </summary>
        public bool TryUnlockTree(string fruitTreeName, bool spendBucksIfNecessary)
        {
            if(canUseMyFeature.canUse)
            {
                FruitTree tree;
                // The name must exist both in the saved map, filled by PrepareTreesData, and in
                // the definition table.
                if (data.fruitTrees.TryGetValue(fruitTreeName, out tree) && DataTables.instance.fruitTrees.Any(x => x.name == fruitTreeName))
                {
                    if(!tree.unlocked)
                    {
                        FruitTreeDefinition treeDef = DataTables.instance.fruitTrees.FirstOrDefault(x => x.name == fruitTreeName);
                        if(treeDef != null)
                        {
                            if (treeDef.unlockLevel <= gameCore.playerProfile.level)
                            {
                                Cost cost = treeDef.cost;
                                if(cost.isFree || playerProfile.SpendMoney(cost, new MoneyInfo("BuyFruitTree", fruitTreeName), spendBucksIfNecessary))
                                {
                                    PerformTreeUnlock(treeDef, ref tree);

                                    return true;
                                }
                            }
                            else
                            {
                                Debug.LogWarningFormat("Logic error: Cannot unlock Fruit tree '{0}', required level is: {1}, current: {2}!", fruitTreeName, treeDef.unlockLevel, gameCore.playerProfile.level);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("Cannot unlock Fruit tree '{0}', it's definition not found in Fruit Trees table!", fruitTreeName);
                        }
                    }
                    else
                    {
                        Debug.LogWarningFormat("Logic error: Cannot unlock Fruit tree '{0}', it's already unlocked!", fruitTreeName);
                    }
                }
                else
                {
                    Debug.LogWarningFormat("Logic error: Cannot find Fruit tree (or its definition) with name '{0}'.", fruitTreeName);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns -1 when collecting does not apply: the feature is unusable, the tree is unknown
        /// or locked, or it has no fruit. Otherwise it returns how many fruits storage took, which
        /// may be 0. Example: a tree with 5 fruits and storage room for 3 yields 3 and keeps 2, and
        /// its refill timer grows by 3 regen periods.
        /// </summary>
        public int CollectFruitsFromTree(string fruitTreeName)
        {
            CanUseFeatureResult juiceBarState = canUseMyFeature;
            FruitTree tree;

            if (juiceBarState.canUse && data.fruitTrees.TryGetValue(fruitTreeName, out tree) && 
                DataTables.instance.fruitTrees.Any(x => x.name == fruitTreeName) && tree.unlocked && tree.numFruits > 0)
            {
                FruitTreeDefinition treeDef = DataTables.instance.fruitTrees.FirstOrDefault(x => x.name == fruitTreeName);
                // This is the tree's position in the definition table, and it is sent with the
                // HarvestFruits event.
                int treeIndex = System.Array.IndexOf(DataTables.instance.fruitTrees, treeDef);
                if (treeDef != null)
                {
                    int numCollected = gameCore.playerProfile.storage.AddResourcePartially(treeDef.type, tree.numFruits, new MoneyInfo("FruitTree", fruitTreeName));
                    if (numCollected > 0)
                    {
                        // Fruits that storage could not take stay on the tree.
                        tree.numFruits -= numCollected;

                        StaticEvent<HarvestFruits.Delegate, int, int>.Send(treeIndex, numCollected);

                        // Must run after numFruits is lowered, since the timer is derived from the
                        // new count.
                        UpdateFruitTreeTimerAfterCollection(treeDef, ref tree, numCollected);

                        ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                        FruitTreeUpdated(treeDef, tree);

                        PersistentCore.instance.Analytics.GameEvent("Collect Fruit",
                            new GameEventParam("Level", gameCore.playerProfile.level),
                            new GameEventParam("Fruit Name", treeDef.type.ToString()),
                            new GameEventParam("Amount", numCollected)
                        );

                        if (onFruitCollected != null)
                        {
                            onFruitCollected(fruitTreeName, numCollected);
                        }
                    }
                    return numCollected;
                }
            }
            return -1;
        }

        /// <summary>
        /// Pays to produce the tree's next fruit now. The skip runs only when at least one whole
        /// second remains until that fruit. A cost of zero or less makes it free. Example: max 5,
        /// holding 2, regen 60 s, timer 150 s to full. After the skip the tree holds 3 and the
        /// timer reads 90 s, so the next fruit is again 30 s away.
        /// </summary>
        public bool SkipFruitTreeRegen(string fruitTreeName)
        {
            CanUseFeatureResult juiceBarState = canUseMyFeature;
            FruitTree tree;

            if (juiceBarState.canUse && data.fruitTrees.TryGetValue(fruitTreeName, out tree) && DataTables.instance.fruitTrees.Any(x => x.name == fruitTreeName))
            {
                FruitTreeDefinition treeDef = DataTables.instance.fruitTrees.FirstOrDefault(x => x.name == fruitTreeName);
                if(treeDef != null && tree.unlocked)
                {
                    float timeLeft;
                    TimeSpan timeSpan = CalculateRegenNextTimeLeft(treeDef, tree);

                    timeLeft = (float)timeSpan.TotalSeconds;
                    int seconds = Mathf.FloorToInt(timeLeft);
                    // A positive wait is only possible when the refill timer exists, which the
                    // timer read below relies on.
                    if(seconds > 0)
                    {
                        int skipCost = DynamicPrice.GetSkipCostNoFree(seconds);
                        if(skipCost <= 0 || gameCore.playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, skipCost, 1), new MoneyInfo("Skip", "FruitTree")))
                        {
                            tree.numFruits++;
                            // Reaching the maximum, or having no regen time, leaves nothing to
                            // count down, so the timer is cleared.
                            if (tree.numFruits < treeDef.maxFruits && treeDef.regenTime > TimeSpan.Zero)
                            {
                                float secondsLeft = tree.maxFruitsRegenTimer.secondsToFinish - (float)treeDef.regenTime.TotalSeconds;
                                if(secondsLeft > 0)
                                {
                                    tree.maxFruitsRegenTimer = new TimerFloat(secondsLeft);
                                }
                                else
                                {
                                    tree.maxFruitsRegenTimer = null;
                                }
                            }
                            else
                            {
                                tree.maxFruitsRegenTimer = null;
                            }
                            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                            FruitTreeUpdated(treeDef, tree);

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the queue in pairs and re-sorts by sortValue only when an order has less time left
        /// than the one before it, or when an order with exactly zero left comes before one still
        /// running. Since &amp;&amp; binds tighter than ||, times [0, 30] force a sort, while [10,
        /// 30] do not.
        /// </summary>
        public void CalcOrders()
        {
            if (orders.Count < 1)
            {
                return;
            }

            bool sortNeeded = false;
            float currentTime = orders[0].time.secondsToFinish;
            for (int i = 1; i < orders.Count; i++)
            {
                var item = orders[i];
                if ((currentTime > item.time.secondsToFinish) || currentTime == 0 && item.time.secondsToFinish > 0)
                {
                    sortNeeded = true;
                    break;
                }
                currentTime = item.time.secondsToFinish;
            }
            if (sortNeeded)
            {
                data.orders = orders.OrderBy(s => s.sortValue).ToList();
            }
        }

        /// <summary>
        /// The price grows with the slot count: 1 or 2 slots cost 15 bucks, 3 cost 30, 5 cost 60.
        /// </summary>
        public int GetOrderUnlockCost()
        {
            int i = Mathf.Max(1, orderSlotsAvailable - 1);
            return i*15;
        }

        /// <summary>
        /// Skips are free while the juice bar tutorial runs, and priced by DynamicPrice otherwise.
        /// </summary>
        public int GetOrderSkipCost(int totalSeconds)
        {
			if (gameCore.quests.tutorial.IsTutorialRunning<TutorSequenceJuiceBar>())
				return 0;

            return DynamicPrice.GetSkipCostNoFree(totalSeconds);
        }

        public void SelectFruitTreeByIndex(int index)
        {
            Presenter.SelectFruitTreeByIndex(index);
        }

        /// <summary>
        /// Null when no juice bar room exists or no unlock timer is running for it.
        /// </summary>
        public TimerFloat GetUnlockTimer()
        {
            string roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar);
            if (roomName != null)
            {
                return gameCore.roomManager.GetUnlockTimer(roomName);
            }
            return null;
        }

        public void ShowMakeJuiceUI()
        {
            Presenter.ShowMakeJuiceUI();
        }
        #endregion

        #region private method

        //Implementation of IPersistent

        bool IPersistent.Deserialize(object obj)
        {
            // as yields null for any other type, so a wrong saved type makes this return false.
            // OnLoaded later replaces a null with fresh data.
            data = obj as JuiceBarPersistentData;
            return data != null;
        }

        object IPersistent.Serialize()
        {
            return data;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.InitDefaultData()
        {
            data = new JuiceBarPersistentData();
        }

        /// <summary>
        /// Fills any null parts with empty defaults. Only a successful load adds entries for the
        /// table's trees through PrepareTreesData.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (data == null)
            {
                data = new JuiceBarPersistentData();
            }

            if (data.fruitTrees == null)
            {
                data.fruitTrees = new Dictionary<string, FruitTree>(8);
            }

            if (data.orders == null)
            {
                data.orders = new List<JuiceOrder>(16);
            }
            if (success)
            {
                PrepareTreesData();
            }
        }

        /// <summary>
        /// Applies offline time: every order timer that exists is advanced, then the tree timers
        /// are advanced and turned into fruit.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (JuiceOrder order in orders)
            {
                if (order.time != null) order.time.FastForward((float) timePassedSinceSave.TotalSeconds);
            }
            UpdateTreesTimersAfterLoad(timePassedSinceSave);
        }

        /// <summary>
        /// With no load, this makes sure data exists and every table tree has an entry.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            if (data == null)
            {
                data = new JuiceBarPersistentData();
            }
            PrepareTreesData();
        }

        /// <summary>
        /// Reacts only to the juice bar room. Free trees at or below the player's level unlock with
        /// full fruit. Every other tree is refreshed so the presenter can show whether it can be
        /// bought. The regen coroutine starts here because the bar has just become usable.
        /// </summary>
        private void OnRoomUnlockComplete(string roomName)
        {
            if (roomName == gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar))
            {
                foreach (FruitTreeDefinition treeDef in DataTables.instance.fruitTrees)
                {
                    FruitTree tree = data.fruitTrees[treeDef.name];
                    if (!tree.unlocked && treeDef.unlockLevel <= gameCore.playerProfile.level && treeDef.cost.isFree)
                    {
                        PerformTreeUnlock(treeDef, ref tree);
                    }
                    else
                    {
                        FruitTreeUpdated(treeDef, tree);
                    }
                }
                PersistentCore.instance.Analytics.TutorialStepEvent(TutorialStepId.FinishJuiceBarUnlock);
                PersistentCore.instance.Analytics.GameEvent("Unlock Bar", 
                    new GameEventParam("Level", gameCore.playerProfile.level)
                );

                Coroutiner.StartCoroutine(RegenFruitsJob());
            }
        }

        /// <summary>
        /// Sends each tree's full state to the presenter, including whether it can be bought now.
        /// It resends the consume-start notice for juicers already exercising on their quest
        /// exercise. The regen coroutine starts only when the bar is usable.
        /// </summary>
        private void OnGameStarted(bool isFreshInstall)
        {
            bool isJuiceBarExpanded = canUseMyFeature.canUse;
            foreach (FruitTreeDefinition treeDef in DataTables.instance.fruitTrees)
            {
                FruitTree tree = data.fruitTrees[treeDef.name];
                Presenter.InitTree(treeDef.name, tree.unlocked, !tree.unlocked && isJuiceBarExpanded && treeDef.unlockLevel <= gameCore.playerProfile.level,
                                    treeDef.unlockLevel, treeDef.cost, tree.numFruits, treeDef.maxFruits, treeDef.regenTime, CalculateRegenNextTimeLeft(treeDef, tree));
            }
            IDictionary<int, Person> personsList = gameCore.personManager.persons;
            foreach (Person person in personsList.Values)
            {
                if (person is PersonJuicer && person.state == PersonState.Workout)
                {
                    PersonJuicer personJuicer = person as PersonJuicer;
                    JuiceQuestLogic juiceQuest = personJuicer.juiceQuest;
                    if (juiceQuest != null && person.workoutExercise.id == juiceQuest.ExerciseId)
                    {
                        StartJuiceConsume(personJuicer);
                    }
                }
            }
            if (isJuiceBarExpanded)
            {
                Coroutiner.StartCoroutine(RegenFruitsJob());
            }
        }

        /// <summary>
        /// Only trees whose unlock level equals the new level are considered. Example: at level 7,
        /// a free level-7 tree unlocks, and a paid one is refreshed so it shows as buyable.
        /// </summary>
        private void OnLevelUpEvent(int level)
        {
            if (canUseMyFeature.canUse)
            {
                foreach (FruitTreeDefinition treeDef in DataTables.instance.fruitTrees)
                {
                    if (treeDef.unlockLevel == level)
                    {
                        FruitTree tree = data.fruitTrees[treeDef.name];
                        if (!tree.unlocked && treeDef.unlockLevel <= gameCore.playerProfile.level && treeDef.cost.isFree)
                        {
                            PerformTreeUnlock(treeDef, ref tree);
                        }
                        else
                        {
                            FruitTreeUpdated(treeDef, tree);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards only juicers moving into the juice bar room. Other people and rooms are
        /// ignored.
        /// </summary>
        private void OnCharacterTransferEvent(Person person, string roomName)
        {
            if (person is PersonJuicer && roomName == gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar))
            {
                if (OnJuicerTransfer != null)
                {
                    OnJuicerTransfer(person.id);
                }
            }
        }

        /// <summary>
        /// The exercise id decides the notice. The quest's ExerciseId starts consuming, and
        /// ExerciseCompleteId ends it, but only when workout equipment is set.
        /// </summary>
        private void OnCharacterSwitchExerciseEvent(Person person, Exercise exercise, float speed)
        {
            if(person is PersonJuicer)
            {
                PersonJuicer personJuicer = person as PersonJuicer;
                JuiceQuestLogic juiceQuest = personJuicer.juiceQuest;
                if (juiceQuest != null)
                {
                    if (person.workoutExercise.id == juiceQuest.ExerciseId)
                    {
                        StartJuiceConsume(personJuicer);
                    }
                    else if (person.workoutExercise.id == juiceQuest.ExerciseCompleteId)
                    {
                        if (person.workoutEquipment != null)
                        {
                            EndJuiceConsume(personJuicer, person.workoutEquipment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an empty FruitTree for each table tree that is missing. Existing entries, even ones
        /// no longer in the table, are kept.
        /// </summary>
        private void PrepareTreesData()
        {
            if (data.fruitTrees == null) data.fruitTrees = new Dictionary<string, FruitTree>(16);

            foreach (FruitTreeDefinition treeDef in DataTables.instance.fruitTrees)
            {
                if (!data.fruitTrees.ContainsKey(treeDef.name))
                {
                    data.fruitTrees.Add(treeDef.name, new FruitTree());
                }
            }
        }

        /// <summary>
        /// Only trees with a running refill timer change. FastForward moves the timer, and
        /// UpdateTreeTimerAndFruits turns the elapsed time into fruit.
        /// </summary>
        private void UpdateTreesTimersAfterLoad(TimeSpan timePassedSinceSave)
        {
            float seconds = (float) timePassedSinceSave.TotalSeconds;
            foreach (FruitTreeDefinition treeDef in DataTables.instance.fruitTrees)
            {
                FruitTree tree = data.fruitTrees[treeDef.name];
                if (tree.maxFruitsRegenTimer != null)
                {
                    tree.maxFruitsRegenTimer.FastForward(seconds);
                    UpdateTreeTimerAndFruits(treeDef, ref tree);
                }
            }
        }

        /// <summary>
        /// The timer counts down to the moment the tree is full. A finished timer fills the tree
        /// and clears. Otherwise whole regen periods passed become fruit, and a new timer covers
        /// the rest, minus the partial progress. Example: max 5, holding 2, regen 60 s, 130 s
        /// passed gives 2.17, so 2 fruits and a 50 s timer. Returns false when no whole fruit is
        /// due.
        /// </summary>
        private bool UpdateTreeTimerAndFruits(FruitTreeDefinition fruitTreeDefinition, ref FruitTree fruitTree)
        {
            if (fruitTree.maxFruitsRegenTimer.secondsToFinish <= 0)
            {
                fruitTree.maxFruitsRegenTimer = null;
                fruitTree.numFruits = fruitTreeDefinition.maxFruits;
                return true;
            }
            if (fruitTreeDefinition.regenTime > TimeSpan.Zero)
            {
                float numNewFruits = Math.Min((fruitTreeDefinition.maxFruits - fruitTree.numFruits), fruitTree.maxFruitsRegenTimer.secondsPassed /(float) fruitTreeDefinition.regenTime.TotalSeconds);
                int numNewFruitsInt = Math.Min(fruitTreeDefinition.maxFruits - fruitTree.numFruits, Mathf.FloorToInt(numNewFruits));
                if (numNewFruitsInt > 0)
                {
                    fruitTree.numFruits += numNewFruitsInt;
                    if (fruitTree.numFruits == fruitTreeDefinition.maxFruits)
                    {
                        fruitTree.maxFruitsRegenTimer = null;
                        return true;
                    }
                    float seconds = (fruitTreeDefinition.maxFruits - fruitTree.numFruits) * (float)fruitTreeDefinition.regenTime.TotalSeconds - (numNewFruits-numNewFruitsInt) * (float)fruitTreeDefinition.regenTime.TotalSeconds;
                    if (seconds > 0)
                    {
                        fruitTree.maxFruitsRegenTimer = new TimerFloat(seconds);
                    }
                    else
                    {
                        fruitTree.maxFruitsRegenTimer = null;
                    }
                    return true;
                }
            }
            else
            {
                // With no regen time nothing can grow, so the timer is dropped and the fruit count
                // stays as it is.
                fruitTree.maxFruitsRegenTimer = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// While below the maximum with a positive regen time, an existing timer grows by one regen
        /// period per collected fruit. Otherwise a new timer covers the whole gap. Example: a full
        /// tree of 5 with 3 taken starts at 3 × 60 = 180 s. At the maximum, the timer is cleared.
        /// </summary>
        private void UpdateFruitTreeTimerAfterCollection(FruitTreeDefinition fruitTreeDefinition, ref FruitTree fruitTree, int collected)
        {
            if(fruitTreeDefinition.regenTime > TimeSpan.Zero && fruitTree.numFruits < fruitTreeDefinition.maxFruits)
            {
                if (fruitTree.maxFruitsRegenTimer != null)
                {
                    fruitTree.maxFruitsRegenTimer = new TimerFloat(fruitTree.maxFruitsRegenTimer.secondsToFinish + collected * (float)fruitTreeDefinition.regenTime.TotalSeconds);
                }
                else
                {
                    fruitTree.maxFruitsRegenTimer = new TimerFloat((fruitTreeDefinition.maxFruits - fruitTree.numFruits) * (float)fruitTreeDefinition.regenTime.TotalSeconds);
                }
            }
            else
            {
                fruitTree.maxFruitsRegenTimer = null;
            }
        }

        /// <summary>
        /// Waits one frame, then checks every frame, forever, the unlocked trees that have a refill
        /// timer. A change updates the presenter and schedules a save. Definitions are looked up by
        /// name, so a saved tree with no definition is skipped.
        /// </summary>
        private IEnumerator RegenFruitsJob()
        {
            yield return null;
            while (true)
            {
                foreach (KeyValuePair<string, FruitTree> fruitTreePair in data.fruitTrees)
                {
                    if (fruitTreePair.Value.unlocked && fruitTreePair.Value.maxFruitsRegenTimer != null)
                    {
                        FruitTreeDefinition fruitTreeDefinition = DataTables.instance.fruitTrees.FirstOrDefault(x => x.name == fruitTreePair.Key);
                        if (fruitTreeDefinition != null)
                        {
                            FruitTree fruitTree = fruitTreePair.Value;

                            if (UpdateTreeTimerAndFruits(fruitTreeDefinition, ref fruitTree))
                            {
                                FruitTreeUpdated(fruitTreeDefinition, fruitTree);
                                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                            }
                        }
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Time until the next fruit equals the time until full, minus the regen periods for the
        /// fruits after it. Example: max 5, holding 2, regen 60 s, 150 s to full gives 150 − 2 × 60
        /// = 30 s. The result is zero with no timer, no regen time or a full tree, and is never
        /// negative.
        /// </summary>
        private TimeSpan CalculateRegenNextTimeLeft(FruitTreeDefinition fruitTreeDefinition, FruitTree fruitTree)
        {
            if(fruitTree.maxFruitsRegenTimer != null && fruitTreeDefinition.regenTime > TimeSpan.Zero && fruitTree.numFruits < fruitTreeDefinition.maxFruits)
            {
                return TimeSpan.FromSeconds(Math.Max(0,fruitTree.maxFruitsRegenTimer.secondsToFinish - Math.Max(0, fruitTreeDefinition.maxFruits - fruitTree.numFruits - 1) * (float)fruitTreeDefinition.regenTime.TotalSeconds));
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// idx is a position in the definition table, the same index that CollectFruitsFromTree
        /// sends with the harvest event.
        /// </summary>
        public bool IsTreeAvailable(int idx)
        {
            FruitTreeDefinition[] treeDefs = DataTables.instance.fruitTrees;
            if (idx < treeDefs.Length)
            {
                FruitTreeDefinition treeDef = DataTables.instance.fruitTrees[idx];
                FruitTree tree = data.fruitTrees[treeDef.name];

                return tree.unlocked;
            }
            Debug.LogError("IsTreeAvailable : wrong idx");
            return false;
        }

        /// <summary>
        /// Unlocking fills the tree to its maximum at once and leaves its refill timer as it was.
        /// </summary>
        private void PerformTreeUnlock(FruitTreeDefinition fruitTreeDefinition, ref FruitTree fruitTree)
        {
            fruitTree.unlocked = true;
            fruitTree.numFruits = fruitTreeDefinition.maxFruits;
            FruitTreeUpdated(fruitTreeDefinition, fruitTree);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        /// <summary>
        /// A tree counts as buyable when it is locked, the bar is usable and the player's level
        /// meets its unlock level.
        /// </summary>
        private void FruitTreeUpdated(FruitTreeDefinition fruitTreeDefinition, FruitTree fruitTree)
        {
            Presenter.UpdateFruitTree(fruitTreeDefinition.name, fruitTree.unlocked,
                                        !fruitTree.unlocked && canUseMyFeature.canUse && fruitTreeDefinition.unlockLevel <= gameCore.playerProfile.level,
                                        fruitTree.numFruits, fruitTreeDefinition.regenTime,
                                        CalculateRegenNextTimeLeft(fruitTreeDefinition, fruitTree));
        }

        /// <summary>
        /// Needs at least one quest objective, and announces the juice of the first one.
        /// </summary>
        private void StartJuiceConsume(PersonJuicer juicer)
        {
            JuiceQuestLogic juiceQuest = juicer.juiceQuest;
            if (juiceQuest != null && juiceQuest.Objectives != null && juiceQuest.Objectives.Count > 0)
            {
                if (OnJuiceConsumeStarted != null)
                {
                    OnJuiceConsumeStarted(juicer.id, juicer.workoutEquipmentId, juiceQuest.Objectives[0].Juice);
                }
            }
        }

        private void EndJuiceConsume(PersonJuicer juicer, Equipment equipment)
        {
            JuiceQuestLogic juiceQuest = juicer.juiceQuest;
            if(juiceQuest != null && juiceQuest.Objectives != null && juiceQuest.Objectives.Count > 0)
            {
                if (OnJuiceConsumeEnded != null)
                {
                    OnJuiceConsumeEnded(juicer.id, equipment.id);
                }
            }
        }

        /// <summary>
        /// Order timers run one after another, so claiming an order advances every timer by its
        /// remaining time. Example: orders with 20 s and 50 s left; skipping the first leaves the
        /// second at 30 s. A ready order with 0 s left changes nothing.
        /// </summary>
        private void ClaimOrder(JuiceOrder order)
        {
            float timeLeft = order.time.secondsToFinish;
            foreach (JuiceOrder item in orders)
            {
                item.time.FastForward(timeLeft);
            }

            playerProfile.AddResource(order.id, 1, new MoneyInfo("Juice", "ClaimOrder"));
            StaticEvent<MakeJuice.Delegate, int>.Send((int) order.id);

            orders.Remove(order);
            if (onJuiceOrderClaim != null)
            {
                onJuiceOrderClaim();
            }
        }

        /// <summary>
        /// The new order's duration is the recipe make time plus the timeSpan of the largest queued
        /// timer, so it finishes after the existing orders. Example: that timer's timeSpan 40 s and
        /// make time 30 s gives 70 s. An empty queue adds zero.
        /// </summary>
        private void AddToOrders(JuiceRecipesTableData recipe)
        {
            PersistentCore.instance.Analytics.GameEvent("Make Juice",
                new GameEventParam("Level", gameCore.playerProfile.level),
                new GameEventParam("Juice Name", recipe.loc_id)
            );

            TimerFloat last = (orders.Count>0) ? orders.Max(s => s.time) : new TimerFloat(0);
            var newOrder = new JuiceOrder(recipe.id, recipe.make_time + last.timeSpan);
            orders.Add(newOrder);
            // The queue is kept sorted by JuiceOrderCompare after every addition.
            orders.Sort(JuiceOrder.JuiceOrderCompare);
            if (onJuiceAddInOrder != null)
            {
                onJuiceAddInOrder();
            }
        }

        /// <summary>
        /// During the juice bar tutorial only the first recipe row is offered. Otherwise it returns
        /// the ids of recipes at or below the player's level, sorted by enum value.
        /// </summary>
        private List<ResourceType> GetAvailableJuices()
        {
            if (gameCore.quests.tutorial.IsTutorialRunning<TutorSequenceJuiceBar>())
            {
                List<ResourceType> tutorialJuices = new List<ResourceType>();
                tutorialJuices.Add(juiceRecipes[0].id);
                return tutorialJuices;
            }

            List<ResourceType> availableJuices = juiceRecipes.Where(item => item.level <= playerProfile.level).Select(item => item.id).ToList();

            availableJuices.Sort();

            return availableJuices;
        }

        /// <summary>
        /// Collects the distinct ingredient types of every recipe at or below the player's level.
        /// The HashSet removes repeats, and the result is not sorted.
        /// </summary>
        private List<ResourceType> GetAvailableFruits()
        {
            HashSet<ResourceType> availableFruits = new HashSet<ResourceType>();
            //get fruits for recipies
            List <JuiceRecipesTableData> recipies = juiceRecipes.Where(item => item.level <= playerProfile.level).ToList();
            foreach(JuiceRecipesTableData recipie in recipies)
            {
                foreach(KeyValuePair<ResourceType, int> ingredients in recipie.ingredients)
                {
                    ResourceType type = ingredients.Key;
                    availableFruits.Add(type);
                }
            }
            return availableFruits.ToList();
        }

        #endregion
    }
}
