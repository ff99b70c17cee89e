/*
 * Extends the player profile base with the game's spending, reward and level-up flow. SpendMoney
 * checks CanSpend, then takes resources from Storage and currencies from the Wallet, and can cover
 * a shortfall by converting the missing amount into FitBucks. On each level-up, the level's reward
 * from the tables built in PreStart is stored as delayed rewards in the Rewarder. These are later
 * paid once by GiveLevelUpReward, or at a multiplied rate by GiveMultiplierLevelUpReward.
 * Listeners are attached in PreStart and Start and detached in CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.PlayerProfile.Facade
{
    using PlayerProfileUpdatedEvent = GalraLio.MyGym.Logic.PlayerProfile.Events.PlayerProfileUpdatedEvent;

    public class LogicPlayerProfileGame : LogicPlayerProfileBase
    {
        [Inject] public ApplicationPausedSignal ApplicationPausedSignal { get; set; }
        [Inject] public ISocialManager SocialManager { get; set; }
        [Inject] public TransactionalSaveRequested TransactionalSaveRequested { get; set; }
        [Inject] public IServerApi ServerApi { get; set; }
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public InAppTransactionSuccessful InAppTransactionSuccessful { get; set; }

        /// <summary>
        /// Rewarder ids of the pending level-up rewards, mapped to the rewards themselves; null
        /// when nothing is pending.
        /// </summary>
        private Dictionary<string, Reward> _delayRewardIds;
        /// <summary>
        /// One entry per row of the level table, built in PreStart.
        /// </summary>
        protected Cost[] levelUpsReward;

        /// <summary>
        /// Indexed by level minus one, so level 1 reads entry 0; a level beyond the table length
        /// throws.
        /// </summary>
        public override Cost levelUpReward
        {
            get { return levelUpsReward[persistentData.data.level - 1]; }
        }

        private LevelUpReward RewardConfig
        {
            get { return DataTables.instance.RewardedVideosPlacements.LevelUpReward; }
        }

        public override bool alreadyRateUs
        {
            get => persistentData.data.alreadyRateUs;
            // Saves only when the value actually changes.
            set
            {
                if (persistentData.data.alreadyRateUs == value)
                {
                    return;
                }

                persistentData.data.alreadyRateUs = value;
                ScheduleSave();
            }
        }

        protected override void PreStart()
        {
            base.PreStart();
            // This static subscription is removed again in CleanUp.
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event += OnPlayerProfileUpdatedEvent;

            // Builds one Cost per level row: the row's reward becomes the coin value, plus up to
            // two resources.
            int[] ResourcesForLevel = DataTables.instance.playerLevels.Select(x => x.reward).ToArray();
            levelUpsReward = new Cost[ResourcesForLevel.Length];
            for (int i = 0; i < ResourcesForLevel.Length; i++)
            {
                PlayerLevelData playerLevelData = DataTables.instance.playerLevels[i];
                levelUpsReward[i] = new Cost();
                Cost cost = levelUpsReward[i];
                cost.value = ResourcesForLevel[i];
                StorableType res1 = Storable.AsStorableType(playerLevelData.resource_1);
                if (res1.IsActive)
                {
                    cost.AddResource(res1, 1);
                }
                StorableType res2 = Storable.AsStorableType(playerLevelData.resource_2);
                if (res2.IsActive)
                {
                    cost.AddResource(res2, 1);
                }
                // A cost with any active resource takes resources and coins; otherwise it is coins
                // only. Each active resource counts 1 unit.
                cost.type = cost.resources.Count > 0 ? Cost.CostType.ResourcesAndCoins : Cost.CostType.CoinsOnly;
            }
        }

        protected override void Start()
        {
            base.Start();
            LevelUpSignal.AddListener(OnLevelChanged);
            ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            LevelUpSignal.RemoveListener(OnLevelChanged);
            ApplicationPausedSignal.RemoveListener(OnApplicationPausedSignal);
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event -= OnPlayerProfileUpdatedEvent;
        }
        
        [Obsolete]
        public override void AddPriceAsReward(ItemPrice price, SpendingInfo info, bool forceResourceAdd, bool fx = false)
        {
            // Turns every currency and resource of the price into a reward. With fx false, the
            // explosion and particle positions are cleared. Nothing is given for an empty price.
            List<RewardOptions> rewards = new List<RewardOptions>();
            foreach (Reward reward in ConvertPriceToRewards(price, info, forceResourceAdd))
            {
                RewardOptions rewardOptions = new RewardOptions()
                {
                    Reward = reward
                };
                if (!fx)
                {
                    rewardOptions.Explosion = OptionalPosition.Empty;
                    rewardOptions.Particles = OptionalPosition.Empty;
                }
                rewards.Add(rewardOptions);
            }

            if (rewards.Any())
            {
                Rewarder.GiveRewards(rewards);
            }
        }

        /// <summary>
        /// Currencies come first as non-in-app currency rewards, then resources as resource
        /// rewards, all sharing the same spending info.
        /// </summary>
        private List<Reward> ConvertPriceToRewards(ItemPrice price, SpendingInfo info, bool forceResourceAdd)
        {
            List<Reward> rewards = new List<Reward>();
            foreach (ICurrency currency in price.Currencies)
            {
                rewards.Add(new CurrencyReward(currency, info, isInApp: false));
            }
            foreach (Resource resource in price.Resources)
            {
                rewards.Add(new ResourcesReward(resource.Type, resource.Amount, info, forceResourceAdd));
            }
            return rewards;
        }

        public override void AddResource(StorableType type, int value, SpendingInfo info, bool force)
        {
            // Unknown types are logged and ignored, with no storage change and no update event.
            if (type.IsUnknown)
            {
                Debug.LogError("Can't add resource None");
                return;
            }
            
            Storage.AddResource(type, value, force, info);
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
        }

        public override void AddExperience(int exp)
        {
            ExpLevel.AddExp(exp, true);
        }

        public override void AddFitPoints(int points)
        {
            // Adds the points, saves this frame and notifies profile listeners, then reports the
            // new total to social networks.
            fitPoints += points;
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();

            ReportScore();
        }

        public void ReportScore()
        {
            const string leaderboardId = "YOUR_LEADERBOARD_ID";
            ISocialManager manager = SocialManager;
            // Reports the current fitPoints to each network that supports scores, then schedules
            // another save.
            List<SocialNetwork> networks = manager.GetAll((network) => network.SupportsScores, true);

            foreach (SocialNetwork network in networks)
            {
                network.ReportScore(fitPoints, leaderboardId);
            }

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public override bool CanSpend(ItemPrice cost, bool forceFitBucks = false)
        {
            // A price that is FitBucks only cannot be forced through conversion, so this
            // combination is refused.
            if (cost.IsBucksOnly() && forceFitBucks)
            {
                Debug.LogError("Can't user forceFitBucks == true for Cost.CostType.BucksOnly");
                return false;
            }

            if (forceFitBucks)
            {
                // With forceFitBucks, the whole price is judged by its FitBucks equivalent from
                // Storage against the FitBucks balance.
                return Storage.GetExtraBucksPrice(cost).value <= Wallet.GetAmountOf(CurrencyType.FitBucks);
            }

            if (cost.Currencies.Any((currency) => !Wallet.CanSpend(currency)))
            {
                return false;
            }

            // Every resource must be available in storage; a price listing the same resource type
            // twice makes ToDictionary throw.
            if (!Storage.CanSpendResources(cost.Resources.ToDictionary(resource => resource.Type, resource => resource.Amount)))
            {
                return false;
            }

            return true;
        }

        public override bool SpendMoney(ItemPrice price, SpendingInfo info, out int convertedFitBucks,
            bool spendBucksIfNecessary, bool sendConversionEvent)
        {
            convertedFitBucks = 0;

            // Nothing is spent when the check fails; the not-enough-money event is sent instead.
            if (!CanSpend(price, spendBucksIfNecessary))
            {
                SendNotEnoughMoneyEvent(price, spendBucksIfNecessary);
                return false;
            }

            int converedSum = 0;

            // Resources are spent before currencies. FitBucks converted by either step are summed
            // into convertedFitBucks.
            if (price.Resources.Any())
            {
                converedSum += SpendResources(price.Resources, spendBucksIfNecessary, info);
            }

            if (price.Currencies.Any())
            {
                foreach (ICurrency currency in price.Currencies)
                {
                    int converedForCoins;
                    SpendCurrency(currency, info, spendBucksIfNecessary, out converedForCoins, sendConversionEvent);
                    converedSum += converedForCoins;
                }
            }

            // When per-currency conversion events are off, one FitBucks spending event covers the
            // whole converted sum.
            if (!sendConversionEvent && converedSum > 0)
            {
                UserSpentSomething.Dispatch(typeof(FitBucks).Name, converedSum, info);
            }

            convertedFitBucks = converedSum;

            return true;
        }

        public override async Task<bool> PurchaseInAppTransactionAsync(InAppItem item)
        {
            // Dispatches the successful-purchase signal, then requests a transactional save and
            // awaits it. If the save fails, the item is rolled back and false is returned.
            var transaction = new Transaction();
            
            InAppTransactionSuccessful.Dispatch(item);
            TransactionalSaveRequested.Dispatch(transaction);

            await transaction.Wait();

            if (transaction.IsSuccessful)
            {
                return true;
            }
            
            item.Rollback();
            return false;
        }

        private void OnPlayerProfileUpdatedEvent()
        {
            SendPlayerProfileUpdatedEvent();
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Both the normal and the skipped load path report the current level to analytics.
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            Analytics.SetCurrentLevel(persistentData.data.level);
        }

        public override void OnLoadSkipped()
        {
            base.OnLoadSkipped();
            Analytics.SetCurrentLevel(persistentData.data.level);
        }

        /// <summary>
        /// Spends straight from the wallet when the balance covers the price. Otherwise, for a
        /// non-FitBucks currency with conversion allowed, the shortfall is converted and spent as
        /// FitBucks, and then the whole remaining balance of the original currency is taken.
        /// Example: a price of 100 coins with 60 held converts the missing 40 coins with
        /// ToFitBucks, spends those FitBucks, then spends the 60 coins.
        /// </summary>
        private bool SpendCurrency(ICurrency currency, SpendingInfo info, bool spendBucksIfNecessary,
            out int convertedFitbucks, bool sendConversionEvent = true)
        {
            convertedFitbucks = 0;

            if (Wallet.CanSpend(currency))
            {
                Wallet.Spend(currency);
                StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();

                if (info != null)
                {
                    // A null info means this spend is not reported.
                    UserSpentSomething.Dispatch(currency.Type.ToString(), currency.Amount, info);
                }

                return true;
            }

            // FitBucks themselves are never converted, which stops the recursive call below from
            // converting again.
            if (currency.Type != CurrencyType.FitBucks && spendBucksIfNecessary)
            {
                int amount = Wallet.GetAmountOf(currency.Type);
                int wantSpendBucks = currency.Amount - amount;

                ICurrency fitBucks = wantSpendBucks.Of(currency.Type).ToFitBucks();
                // With conversion events on, the FitBucks spend is reported under
                // Conversion/Coins; otherwise info is null and the recursive spend reports
                // nothing.
                SpendingInfo spendinginfo = sendConversionEvent ? new SpendingInfo("Conversion", "Coins") : null;
                if (!SpendCurrency(fitBucks, spendinginfo, true, out convertedFitbucks, false))
                {
                    return false;
                }

                convertedFitbucks = fitBucks.Amount;

                Wallet.Spend(amount.Of(currency.Type));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks Storage for the FitBucks cost of the missing resources, which also fills notEnought
        /// with the short types. If something is missing and conversion is off, it returns 0
        /// without spending. Otherwise it pays the FitBucks, then spends each resource, forcing the
        /// ones that were short, and returns the FitBucks paid.
        /// </summary>
        private int SpendResources(List<Resource> resources, bool spendBucksIfNecessary, SpendingInfo info)
        {
            Dictionary<StorableType, int> notEnought = new Dictionary<StorableType, int>();
            ItemPrice price = new ItemPrice() { Resources = resources };
            Cost extraFitBucks = Storage.GetExtraBucksPrice(price, notEnought, false);
            if (extraFitBucks.value > 0 && !spendBucksIfNecessary)
            {
                return 0;
            }

            if (extraFitBucks.value > 0)
            {
                int converted;
                // If the FitBucks cannot be paid, no resource is spent.
                if (!SpendCurrency(new FitBucks(extraFitBucks.value), SpendingInfo.Empty, true, out converted))
                {
                    return 0;
                }
            }

            foreach (Resource resource in resources)
            {
                Storage.SpendResource(resource.Type, SpendingInfo.Empty, count: resource.Amount, force: notEnought.ContainsKey(resource.Type), buyWithConvertion: spendBucksIfNecessary);
            }

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
            return extraFitBucks.value;
        }

        private void OnLevelChanged(int lvl)
        {
            LogicQuests.exerciseEquipSelector.UpdateAvailability(lvl);
            LogicQuests.DailyQuests.UpdateItemsCount();
            
            // Builds the reward for the current profile level and tags it with the level that was
            // passed in.
            List<Reward> delayReward = ConvertPriceToRewards(
                    levelUpReward.ToItemPrice(),
                    new SpendingInfo("LevelUpReward", "Level " + lvl),
                    forceResourceAdd: true);

            // An unclaimed reward from an earlier level-up is paid out before it is replaced, so
            // it is not lost.
            if (_delayRewardIds != null)
            {
                GiveLevelUpReward();
            }

            _delayRewardIds = new Dictionary<string, Reward>();
            foreach (Reward reward in delayReward)
            {
                // Each reward is stored in the Rewarder as a delayed reward, and its returned id
                // is kept for the later payout.
                _delayRewardIds.Add(Rewarder.SaveDelayReward(reward), reward);
            }

            Analytics.ProgressionEvent(persistentData.data.level);

            Advertisements.instance.SetupCurLevel(persistentData.data.level);
        }

        public override void GiveLevelUpReward()
        {
            base.GiveLevelUpReward();
            // Pays each pending delayed reward and then clears the pending set, so a second call
            // pays nothing.
            if (_delayRewardIds == null) return;
            foreach (string id in _delayRewardIds.Keys)
            {
                Rewarder.TryGiveDelayReward(id, false);
            }

            _delayRewardIds = null;
        }

        public override void GiveMultiplierLevelUpReward()
        {
            base.GiveMultiplierLevelUpReward();
            
            // Pays new rewards scaled by the configured multipliers, then removes the stored
            // delayed rewards instead of paying them. Example: 50 coins with a currency multiplier
            // of 3 pays 150 coins. Rewards of any other kind are dropped.
            if (_delayRewardIds == null) return;
            
            List<Reward> rewards = new List<Reward>();
            foreach (Reward reward in _delayRewardIds.Values)
            {
                switch (reward)
                {
                    case CurrencyReward currencyReward:
                        rewards.Add(new CurrencyReward(
                            (currencyReward.Currency.Amount * RewardConfig.MultiplierCurrency).Of(currencyReward.Currency.Type),
                            currencyReward.SpendingInfo,
                            currencyReward.IsInApp));
                        break;
                    case ResourcesReward resourcesReward:
                        rewards.Add(new ResourcesReward(
                            resourcesReward.Resource,
                            resourcesReward.Amount * RewardConfig.MultiplierResource,
                            resourcesReward.Info,
                            resourcesReward.Force));
                        break;
                }
            }
            Rewarder.GiveRewards(rewards.ToArray());
            
            foreach (string id in _delayRewardIds.Keys)
            {
                Rewarder.RemoveDelayReward(id);
            }

            _delayRewardIds = null;
        }

        private void OnApplicationPausedSignal(bool paused)
        {
            // Only pausing triggers the immediate save; resuming does nothing.
            if (paused)
                SaveRequested.Dispatch(SaveType.Immediate);
        }
    }

}
