/*
 * Acts as the in-game player profile: it holds and changes coins, fit bucks, resources, experience
 * and fit points, and turns those changes into save scheduling, profile-updated events and
 * analytics calls. PreStart builds the per-level reward table from the player level data and
 * subscribes to the static profile-updated event, which CleanUp unsubscribes; that event is
 * relayed to the base class's own notification. Spending goes through CanSpend first, then
 * SpendMoney dispatches by cost type to SpendCoins, SpendBucks or SpendResources, which can cover
 * a shortfall by converting fit bucks. Gaining experience can raise the level, and OnLevelChanged
 * then grants the level-up reward through AddReward and updates quests and ads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.SocialAPI.Networks;
using GalraLio.MyGym.Core.View.Settings;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using UnityEngine;

namespace GalraLio.MyGym.Logic.PlayerProfile.Facade
{
    [AddComponentMenu("Kingdom/Logic/Player Profile/Facade/Logic Player Profile Game")]
    [DisallowMultipleComponent]
    public class LogicPlayerProfileGame : LogicPlayerProfileBase
    {
        private ISocialManager socialManager;
        private INetworkController networkController;
        private LogicQuests quests;

        [Inject]
        public ISocialManager SocialManager
        {
            get { return socialManager; }

            set
            {
                // The equality check means assigning the same instance again raises no
                // property-changed notification.
                if (Equals(socialManager, value))
                    return;

                socialManager = value;
                OnPropertyChanged("SocialManager");
            }
        }

        [Inject]
        public INetworkController NetworkController
        {
            get { return networkController; }

            set
            {
                if (Equals(networkController, value))
                    return;

                networkController = value;
                OnPropertyChanged("NetworkController");
            }
        }


        [Inject]
        public LogicQuests Quests
        {
            get { return quests; }

            set
            {
                if (Equals(quests, value))
                    return;

                quests = value;
                // friendsAvailable is computed from Quests, so listeners bound to it are told to
                // re-read it whenever Quests is replaced.
                OnPropertyChanged("friendsAvailable");
                OnPropertyChanged("Quests");
            }
        }



        /// <summary>
        /// Filled once in PreStart and indexed by level minus one, so slot 0 holds the reward for
        /// reaching level 1.
        /// </summary>
        protected Cost[] levelUpsReward;

        /// <summary>
        /// Level 5 reads levelUpsReward[4]; the level must be at least 1 and within the table built
        /// in PreStart.
        /// </summary>
        public override Cost levelUpReward { get { return levelUpsReward[persistentData.data.level - 1]; } }

        public override bool alreadyRateUs { get { return persistentData.data.alreadyRateUs; } }

        public override bool friendsAvailable
        {
            // Friends count as available while the friends tutorial is running and after it has
            // finished, but not before it starts.
            get { return Quests.tutorial.IsTutorialRunning<TutorSequenceFriends>() || Quests.tutorial.IsTutorialFinished<TutorSequenceFriends>(); }
        }

        protected override void PreStart()
        {
            base.PreStart();
            // Subscribing here pairs with the unsubscribe in CleanUp, so the static event never
            // keeps calling into a cleaned-up profile.
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event += OnPlayerProfileUpdatedEvent;

            // Only rows that carry a "reward" column contribute a value, and the array length sets
            // how many level rewards exist.
            var rewardValues = DataTables.instance.playerLevels.Where(x => x.ContainsKey("reward")).Select(x => x.GetInt("reward", -1)).ToArray();
            levelUpsReward = new Cost[rewardValues.Length];
            for (int i = 0; i < rewardValues.Length; ++i)
            {
                var row = DataTables.instance.playerLevels[i];
                levelUpsReward[i] = new Cost();
                var cost = levelUpsReward[i];

                cost.value = rewardValues[i];
                // Each of the two resource columns adds one unit of that resource on top of the
                // coin value.
                cost.AddResource(StrToResource(row.GetString("resource_1", string.Empty)), 1);
                cost.AddResource(StrToResource(row.GetString("resource_2", string.Empty)), 1);
                // A reward with any resources becomes ResourcesAndCoins so AddReward grants both
                // parts; otherwise it grants coins only.
                cost.type = cost.resources.Count > 0 ? Cost.CostType.ResourcesAndCoins : Cost.CostType.CoinsOnly;
            }
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event -= OnPlayerProfileUpdatedEvent;
        }

        protected void OnApplicationFocus(bool focused)
        {
            base.OnApplicationFocus(focused);
            // Losing focus forces an immediate save with no action or rollback, so progress is
            // written before the app is backgrounded.
            if (!focused)
                gameCore.ImmediateSaveTransaction(true, null, null);
        }


        #region Money

        public override void AddReward(Cost price, MoneyInfo info, bool forceResourceAdd, bool fx = false)
        {
            // Routes each cost type to the matching add method; ResourcesAndCoins adds coins first
            // and then every resource entry.
            switch (price.type)
            {
                case Cost.CostType.CoinsOnly:
                    AddCoins(price.value, info, fx);
                    break;
                case Cost.CostType.BucksOnly:
                    AddFitBucks(price.value, info, fx);
                    break;
                case Cost.CostType.ResourcesOnly:
                    foreach (var item in price.resources)
                        AddResource(item.Key, item.Value, info, forceResourceAdd);
                    break;
                case Cost.CostType.ResourcesAndCoins:
                    AddCoins(price.value, info, fx);
                    foreach (var item in price.resources)
                        AddResource(item.Key, item.Value, info, forceResourceAdd);
                    break;
                default:
                    // An unrecognised type adds nothing and only logs.
                    Debug.LogError("AddMoney wrong price");
                    break;
            }
        }

        public override void AddCoins(int coins, MoneyInfo info, bool fx = false, bool isInApp = false)
        {
            // Zero is silently ignored and a negative amount only logs, so this method never
            // lowers the balance.
            if (coins > 0)
            {
                this.coins += coins;

                // Order matters for listeners: the earn event and the add-coins visual event fire
                // after the balance changes, and the profile-updated event fires last, after save
                // scheduling and analytics.
                StaticEvent<EarnCoins.Delegate, int>.Send(coins);

                SendAddCoinsEvent(coins, fx);
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

                PersistentCore.instance.Analytics.AddMoneyEvent("Gold", coins, info, isInApp);
                StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
            }
            else if (coins < 0)
                Debug.LogError("Can't add negative value of coins");
        }

        public override void AddFitBucks(int bucks, MoneyInfo info, bool fx = false, bool isInApp = false)
        {
            if (bucks > 0)
            {
                fitBucks += bucks;

                SendAddFitBucksEvent(bucks, fx);
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

                PersistentCore.instance.Analytics.AddMoneyEvent("FitBucks", bucks, info, isInApp);
                StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
            }
            else if (bucks < 0)
                Debug.LogError("Can't add negative value of bucks");
        }

        public override void AddResource(ResourceType type, int value, MoneyInfo info, bool force)
        {
            // None is rejected before reaching storage; any other type is passed on with the force
            // flag deciding how storage treats it.
            if (type == ResourceType.None)
            {
                Debug.LogError("Can't add resource None");
                return;
            }

            storage.AddResource(type, value, force, info);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
        }


        public override bool AddExperience(int exp, bool fx = false)
        {
            // Experience is ignored once the level reaches the table's maximum, and non-positive
            // amounts are ignored too; both cases return false.
            if (exp > 0 && level < expLevels.maxLevel)
            {
                experience += exp;

                SendAddExpEvent(exp, fx);

                var oldLevel = persistentData.data.level;
                // The new level comes from the total experience, so a large gain can jump several
                // levels, and OnLevelChanged then runs once, for the final level.
                var newLevel = expLevels.GetLevelByTable(persistentData.data.experience);

                if (newLevel > oldLevel)
                {
                    level = newLevel;
                    SendLevelUpEvent();
                    OnLevelChanged();

                    // Levels 2 to 6 are logged as tutorial steps, and reaching level 6 also
                    // reports the tutorial as finished.
                    if (newLevel == 2) 
                        PersistentCore.instance.Analytics.TutorialStepEvent(Core.Analytics.TutorialStepId.Level2);
                    if (newLevel == 3)
                        PersistentCore.instance.Analytics.TutorialStepEvent(Core.Analytics.TutorialStepId.Level3);
                    else if (newLevel == 4)
                        PersistentCore.instance.Analytics.TutorialStepEvent(Core.Analytics.TutorialStepId.Level4);
                    else if (newLevel == 5)
                        PersistentCore.instance.Analytics.TutorialStepEvent(Core.Analytics.TutorialStepId.Level5);
                    else if (newLevel == 6)
                    {
                        PersistentCore.instance.Analytics.TutorialStepEvent(Core.Analytics.TutorialStepId.Level6);
                        PersistentCore.instance.Analytics.TutorialFinishEvent();
                    }
                }

                // Level and experience are pushed to the network save metadata on every accepted
                // gain, not only on level-ups.
                PersistentCore.instance.networkController.SetSaveMetaData(persistentData.data.level, persistentData.data.experience);
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();

                // True means experience was added, whether or not the level changed.
                return true;
            }

            return false;
        }

        public override void AddFitPoints(int points)
        {
            // Points are added without a sign check, and the new total is then sent to
            // leaderboards by ReportScore.
            fitPoints += points;
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
            ReportScore();
        }

        private const string FitPointsLeaderboardID = "LEADERBOARD_ID_PLACEHOLDER";
        public void ReportScore()
        {
            // Every available network that supports scores receives the same current fit point
            // total.
            var networks = SocialManager.GetAvailableNetworks(NetworkFeatures.SupportsScores, true);
            var points   = fitPoints;
            foreach (var network in networks)
                network.ReportScore(points, FitPointsLeaderboardID);

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public override bool CanSpend(Cost cost, bool forceFitBucks = false)
        {
            // A null cost counts as affordable, which lets callers ask about free actions without
            // building a Cost.
            if (cost == null)
                return true;
            if (cost.type == Cost.CostType.BucksOnly)
            {
                // Bucks-only costs cannot be forced into bucks conversion; that combination
                // returns false.
                if (forceFitBucks)
                {
                    Debug.LogError("Can't user forceFitBucks == true for Cost.CostType.BucksOnly");
                    return false;
                }
            }

            // With forced conversion, the answer depends only on whether bucks cover the converted
            // price. A null cost has already returned true above, so it never reaches
            // GetExtraBucksPrice here.
            if (forceFitBucks)
                return storage.GetExtraBucksPrice(cost, null, true).value <= persistentData.data.fitBucks;

            // Without conversion each currency is checked against its own balance;
            // ResourcesAndCoins needs both the coins and the resources.
            switch (cost.type)
            {
                case Cost.CostType.CoinsOnly: return cost.value <= persistentData.data.coins;
                case Cost.CostType.BucksOnly: return cost.value <= persistentData.data.fitBucks;
                case Cost.CostType.ResourcesOnly: return storage.CanSpendResources(cost.resources);
                case Cost.CostType.ResourcesAndCoins: return cost.value <= persistentData.data.coins && storage.CanSpendResources(cost.resources);
            }

            // Reached only for a type the switch does not handle.
            Debug.LogError("Wrong cost type : NONE");
            return false;
        }

        public override bool SpendMoney(Cost cost, MoneyInfo info, bool spendBucksIfNecessary = false)
        {
            // A negative price is refused before any balance check.
            if (cost.value < 0)
                return false;

            if(!CanSpend(cost, spendBucksIfNecessary))
            {
                // Failure raises the not-enough-money event with the same conversion flag, so
                // listeners know whether bucks were already considered.
                SendNotEnoughMoneyEvent(cost, spendBucksIfNecessary);
                return false;
            }

            switch (cost.type)
            {
                case Cost.CostType.CoinsOnly: return SpendCoins(cost, info, spendBucksIfNecessary);
                case Cost.CostType.BucksOnly: return SpendBucks(cost, info);
                case Cost.CostType.ResourcesOnly: return SpendResources(cost, spendBucksIfNecessary, info);
                case Cost.CostType.ResourcesAndCoins:
                    // Coins are spent before resources; if the coin step fails nothing else is
                    // spent and false is returned.
                    if(SpendCoins(cost, info, spendBucksIfNecessary))
                    {
                        if (SpendResources(cost, spendBucksIfNecessary, info))
                            return true;
                        else
                            Debug.LogError("ACHTUNG, IMPOSIBULE!! can't spend resources after coins");
                    }
                    else
                        return false;
                    // A resource failure after coins succeed breaks out to the final error log and
                    // returns false.
                    break;
                default:
                    Debug.LogErrorFormat("Unsupported Cost type: {0}", cost.type);
                    break;
            }
            Debug.LogError("ACHTUNG, IMPOSIBULE! this place can't be reached");
            return false;
        }

        public override bool PurchaseBankItemTransaction(BankItemData bankItemData, Func<bool> performAction, Action rollbackAction = null)
        {
            // A null performAction is treated as success; otherwise the balance changes only when
            // it returns true.
            if(performAction == null || performAction() == true)
            {
                // The add and its inverse are handed to the save transaction, so the balance
                // change and its rollback stay paired.
                Func<bool> action = () =>
                {
                    coins += bankItemData.coins;
                    fitBucks += bankItemData.bucks;

                    return true;
                };
                Action rollBackAction = () =>
                {
                    coins -= bankItemData.coins;
                    fitBucks -= bankItemData.bucks;

                    // The caller's own rollback runs after the coins and bucks have been restored.
                    if(rollbackAction != null)
                        rollbackAction();
                };
                //for this case make sure to use instant save i am not sure than on Application.focus or exit will be called(that could have been done by smarter save system)
                var result = false;
                // ImmediateSaveTransaction decides the result; on false no analytics or update
                // event are sent and the method returns false.
                result = gameCore.ImmediateSaveTransaction(false, action, rollBackAction);
                if (result)
                {
                    PersistentCore.instance.Analytics.GameEvent("In-app Purchase",
                        new GameEventParam("Level", persistentData.data.level),
                        new GameEventParam("Coins Balance", persistentData.data.coins - bankItemData.coins),
                        new GameEventParam("FitBucks Balance", persistentData.data.fitBucks - bankItemData.bucks));

                    StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();

                    return true;
                }
            }

            return false;
        }

        private void OnPlayerProfileUpdatedEvent()
        {
            // Relays the static event to the base class's own notification.
            SendPlayerProfileUpdatedEvent();
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            // After loading, the restored level and experience are copied to the save metadata and
            // the analytics level.
            PersistentCore.instance.networkController.SetSaveMetaData(persistentData.data.level, persistentData.data.experience);
            PersistentCore.instance.Analytics.SetCurrentLevel(persistentData.data.level);
        }

        public override void OnLoadSkipped()
        {
            // With no save loaded, the tutorial start and its first step are logged before the
            // base sets up the profile.
            PersistentCore.instance.Analytics.TutorialStartEvent();
			PersistentCore.instance.Analytics.TutorialStepEvent(Core.Analytics.TutorialStepId.Begin);
	        base.OnLoadSkipped();
            // Metadata is set after the base call, so it reads the data as the base left it.
            PersistentCore.instance.networkController.SetSaveMetaData(persistentData.data.level, persistentData.data.experience);
            PersistentCore.instance.Analytics.SetCurrentLevel(persistentData.data.level);
        }
        #endregion

        #region Spend

        bool SpendCoins(Cost cost, MoneyInfo info, bool spendBucksIfNecessary = false)
        {
            // When coins cover the price they are spent directly, with a save, an update event and
            // a spend event.
            if(cost.value <= persistentData.data.coins)
            {
                coins -= cost.value;
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();

                PersistentCore.instance.Analytics.SpendMoneyEvent("Gold", cost.value, info);
                return true;
            }
            else if(spendBucksIfNecessary)
            {
                // The shortfall is converted to bucks: price 150 with 100 coins gives goldToAdd
                // 50, charged as CoinsToFitBucks(50) bucks.
                var goldToAdd = cost.value - coins;
                var bucksToRemove = Cost.CoinsToFitBucks(goldToAdd);

                // The bucks charge is logged under a "Conversion" reason rather than the caller's
                // info.
                if(SpendBucks(new Cost(Cost.CostType.BucksOnly, bucksToRemove, 0), new MoneyInfo("Conversion", "Coins"), true))
                {
                    PersistentCore.instance.Analytics.AddMoneyEvent("Gold", goldToAdd, new MoneyInfo("Conversion", "From Bucks"));
                    PersistentCore.instance.Analytics.SpendMoneyEvent("Gold", goldToAdd, info);
                    // The existing coins plus the converted shortfall pay the full price, so the
                    // coin balance ends at zero.
                    coins = 0;
                    ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    return true;
                }

                return false;
            }

            return false;
        }

        bool SpendBucks(Cost cost, MoneyInfo info, bool withConvertion = false)
        {
            // Charges only when the balance covers the whole amount; otherwise nothing changes and
            // false is returned.
            if(cost.value <= persistentData.data.fitBucks)
            {
                fitBucks -= cost.value;
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();

                PersistentCore.instance.Analytics.SpendMoneyEvent("FitBucks", cost.value, info);
                return true;
            }
            return false;
        }

        bool SpendResources(Cost cost, bool spendBucksIfNecessary, MoneyInfo info)
        {
            var extraResources = new Dictionary<ResourceType, int>();
            // Storage fills extraResources with the missing amounts and returns what covering them
            // costs in bucks.
            var extraBucks = storage.GetExtraBucksPrice(cost, extraResources, false);
            if (extraBucks.value > 0 && spendBucksIfNecessary == false)
                return false;

            if(extraBucks.value > 0)
            {
                // Missing Platinum and missing other resources are counted separately so analytics
                // can split the bucks spent between them.
                var unsuccsessSpents = extraResources.Where(i => i.Key == ResourceType.Platinum).Sum(i => i.Value);
                var successSpents = extraResources.Where(i => i.Key != ResourceType.Platinum).Sum(i => i.Value);

                // Bucks for Platinum are its per-unit price times the missing Platinum: 2 missing
                // at 10 each gives 20, leaving the rest of extraBucks for other resources.
                var bucksParingForDiamond = Cost.RecourcePriceInFitbucks(ResourceType.Platinum) * unsuccsessSpents;

                // If the conversion charge fails nothing has been spent on resources yet, so
                // returning false leaves storage unchanged.
                if (!SpendBucks(extraBucks, MoneyInfo.Empty, true))
                    return false;

                if (unsuccsessSpents > 0)
                {
                    PersistentCore.instance.Analytics.AddMoneyEvent("Platinum", unsuccsessSpents, new MoneyInfo("Conversion", "From Bucks"));
                    PersistentCore.instance.Analytics.SpendMoneyEvent("FitBucks", bucksParingForDiamond, new MoneyInfo("Conversion", "Platinum"));
                }

                if (extraBucks.value - bucksParingForDiamond > 0)
                {
                    PersistentCore.instance.Analytics.AddMoneyEvent("GameRes", successSpents, new MoneyInfo("Conversion", "From Bucks"));
                    PersistentCore.instance.Analytics.SpendMoneyEvent("FitBucks", extraBucks.value - bucksParingForDiamond, new MoneyInfo("Conversion", "GameRes"));
                }
            }

            foreach (var item in cost.resources)
                storage.SpendResource(item.Key, MoneyInfo.Empty, item.Value, spendBucksIfNecessary, extraResources.ContainsKey(item.Key));

            //analytics SpentResources by resourceType
            var platinumCount = cost.PlatinumCount();
            var resourceCount = cost.ResourceCount();
            if (platinumCount > 0)
            {

                PersistentCore.instance.Analytics.SpendMoneyEvent("Platinum", platinumCount ,info);
            }
            if(cost.resources.Count > platinumCount)
            {
                // The logged count excludes Platinum, which was logged separately above.
                PersistentCore.instance.Analytics.SpendMoneyEvent("GameRes", resourceCount - platinumCount, info);
            }

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();

            return true;
        }

        void OnLevelChanged()
        {
            // Equipment availability and daily quest counts are refreshed first so they reflect
            // the new level.
            gameCore.quests.exerciseEquipSelector.UpdateAvailability(level);
            gameCore.quests.dailyQuests.UpdateItemsCount();

            //reward
            AddReward(levelUpReward, new MoneyInfo("LevelUpReward", "Level " + level.ToString()), true,false);
            PersistentCore.instance.Analytics.ProgressionEvent(persistentData.data.level);
            Core.Advertisement.Advertisements.instance.SetupCurLevel(persistentData.data.level);
            // Ads are told the current level before a rewarded video is requested.
            Core.Advertisement.Advertisements.instance.RequestRewardedVideo();
        }
#endregion
    }
}
