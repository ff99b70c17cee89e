/*
 * Turns game events into offer moments and offer content into rewards. PreStart subscribes to
 * level-up, daily quest, daily bonus, achievement, wheel-spin and lane-quest notifications, and
 * Start subscribes to the Offers service; CleanUp removes both sets. Each game-event handler asks
 * Offers to save a named moment, but only in GlobalState.Game and once the player level reaches
 * the configured offers start level. Offers events are relayed through this class's own events,
 * which the presenter listens to. Rewards from offer content are granted once per transaction id,
 * recorded in the persisted history and saved on the same frame.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Offers;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Offers;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Facades
{
    public class KiipOffersLogic : LogicComponent<Presentation.KiipOffersPresenter, KiipOffersLogic>, IPersistent<OffersSaveModel>
    {
        /// <summary>
        /// Carries the availability flag relayed from Offers; KiipOffersPresenter uses it to show
        /// or hide its HUD button.
        /// </summary>
        public event Action<bool> onMomentAvailabilityChanged;
        public event Action onOffersVideoShow;
        public event Action onOffersVideoDismiss;

        [Inject]
        public IOffers Offers { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        /// <summary>
        /// Read from Offers on every access; nothing is cached here.
        /// </summary>
        public bool IsMomentAvaialble { get { return Offers.IsMomentAvaialble; } }

        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public AchievementClaimed AchievementClaimed { get; set; }

        [Inject]
        public WheelOfFortuneSpinFinished WheelOfFortuneSpinFinished { get; set; }

        [Inject]
        public QuestClaimed<GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest, GalraLio.MyGym.Data.Quests.DailyQuest.DailyQuestData> DailyQuestClaimed { get; set; }

        /// <summary>
        /// Persisted offer history; Deserialize sets it, and OnLoaded, OnLoadSkipped and
        /// InitDefaultData replace a null value with a new model, so OnOffersContent can use it
        /// without a null check after loading.
        /// </summary>
        private OffersSaveModel persistentData;

        Priority IPersistent.LoadPriority { get { return Priority.Simple; } }

        /// <summary>
        /// Injected signals are checked with ?., so a missing one is skipped, while the two static
        /// events are always subscribed.
        /// </summary>
        protected override void PreStart()
        {
            base.PreStart();

            LevelUpSignal?.AddListener(OnLevelUp);

            DailyQuestClaimed?.AddListener(OnDailyQuestClaimed);

            StaticEvent<DailyBonusClaimed.Delegate>.Event += OnDailyBonusClaimed;

            AchievementClaimed?.AddListener(OnAchievementClaimed);

            WheelOfFortuneSpinFinished?.AddListener(OnWheelOfFortuneSpinFinished);

            StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Event += OnLaneQuestClaimedEvent;
        }

        protected override void Start()
        {
            base.Start();
            
            // Offers is used without a null check here, so it must be injected before Start runs.
            Offers.onMomentAvailabilityChanged += OnOffersMomentAvailabilityChanged;
            Offers.onContent += OnOffersContent;
            Offers.onVideoShow += OnOffersVideoShow;
            Offers.onVideoDismiss += OnOffersVideoDismiss;
        }

        /// <summary>
        /// Mirrors PreStart and Start handler by handler; any new subscription needs a matching
        /// removal here.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();

            LevelUpSignal?.RemoveListener(OnLevelUp);

            DailyQuestClaimed?.RemoveListener(OnDailyQuestClaimed);

            StaticEvent<DailyBonusClaimed.Delegate>.Event -= OnDailyBonusClaimed;

            AchievementClaimed?.RemoveListener(OnAchievementClaimed);

            WheelOfFortuneSpinFinished?.RemoveListener(OnWheelOfFortuneSpinFinished);

            StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Event -= OnLaneQuestClaimedEvent;

            Offers.onMomentAvailabilityChanged -= OnOffersMomentAvailabilityChanged;
            Offers.onContent -= OnOffersContent;
            Offers.onVideoShow -= OnOffersVideoShow;
            Offers.onVideoDismiss -= OnOffersVideoDismiss;
        }

        public void ShowPoptart()
        {
            Offers?.ShowPoptart();
        }

        /// <summary>
        /// Only a non-null model is taken; on null it returns false and keeps the current value,
        /// which OnLoaded later replaces if it is still null.
        /// </summary>
        bool IPersistent<OffersSaveModel>.Deserialize(OffersSaveModel obj)
        {
            if (obj != null)
            {
                persistentData = obj;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the held instance itself, so history entries added since loading are part of the
        /// next save.
        /// </summary>
        OffersSaveModel IPersistent<OffersSaveModel>.Serialize()
        {
            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {

        }

        /// <summary>
        /// Ignores success and only makes sure a model exists.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (persistentData == null)
            {
                persistentData = new OffersSaveModel();
            }
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {

        }

        void IPersistent.OnLoadSkipped()
        {
            if (persistentData == null)
            {
                persistentData = new OffersSaveModel();
            }
        }

        /// <summary>
        /// Discards any loaded data and starts with an empty model.
        /// </summary>
        void IPersistent.InitDefaultData()
        {
            persistentData = new OffersSaveModel();
        }

        /// <summary>
        /// Uses the level passed by the signal rather than PlayerProfile.level; with startLevel 5,
        /// level 5 saves a moment and level 4 does not.
        /// </summary>
        private void OnLevelUp(int level)
        {
            if (PersistentCore.globalState == GlobalState.Game && level >= DataTables.instance.balanceData.Offers.startLevel)
            {
                Offers?.SaveMoment("Level Up");
            }
        }

        private void OnDailyQuestClaimed(GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest quest)
        {
            if (PersistentCore.globalState == GlobalState.Game && PlayerProfile.level >= DataTables.instance.balanceData.Offers.startLevel)
            {
                Offers?.SaveMoment("Claiming Daily Quest");
            }
        }

        private void OnDailyBonusClaimed()
        {
            if (PersistentCore.globalState == GlobalState.Game && PlayerProfile.level >= DataTables.instance.balanceData.Offers.startLevel)
            {
                Offers?.SaveMoment("Claiming Daily Bonus");
            }
        }

        private void OnAchievementClaimed()
        {
            if (PersistentCore.globalState == GlobalState.Game && PlayerProfile.level >= DataTables.instance.balanceData.Offers.startLevel)
            {
                Offers?.SaveMoment("Claiming Achievement");
            }
        }

        /// <summary>
        /// The spin argument is not used; every finished spin counts.
        /// </summary>
        private void OnWheelOfFortuneSpinFinished(int spin)
        {
            if (PersistentCore.globalState == GlobalState.Game && PlayerProfile.level >= DataTables.instance.balanceData.Offers.startLevel)
            {
                Offers?.SaveMoment("Wheel of Fortune use");
            }
        }

        /// <summary>
        /// Neither the quest nor the index affects the result; any lane quest claim counts.
        /// </summary>
        private void OnLaneQuestClaimedEvent(LaneQuestLogic laneQuest, int idx)
        {
            if (PersistentCore.globalState == GlobalState.Game && PlayerProfile.level >= DataTables.instance.balanceData.Offers.startLevel)
            {
                Offers?.SaveMoment("Claiming Lane Quest");
            }
        }

        /// <summary>
        /// The null check avoids invoking an event that has no subscribers.
        /// </summary>
        private void OnOffersMomentAvailabilityChanged(bool state)
        {
            if (onMomentAvailabilityChanged == null)
            {
                return;
            }

            onMomentAvailabilityChanged(state);
        }

        /// <summary>
        /// Null content is ignored without a warning.
        /// </summary>
        private void OnOffersContent(Content content)
        {
            if (content != null)
            {
                // Scans the whole history, so a transaction id seen once, even in an earlier
                // session, never grants again; the duplicate only logs a warning.
                if (!persistentData.offersHistory.Any(x => x.content.TransactionId == content.TransactionId))
                {
                    // Grants content.Quantity as FitBucks; the reward is applied first, then the
                    // history entry is added, then a save is scheduled for this frame.
                    PlayerProfile.AddPriceAsReward(new ItemPrice(new FitBucks(content.Quantity), 0), new SpendingInfo("Offers Reward", Offers.CurrentPlatformName), true, false);

                    // Stored as Unverified with the current UTC time and platform name; the stored
                    // content supplies the id that later duplicate checks compare against.
                    persistentData.offersHistory.Add(new OfferContentData(Offers.CurrentPlatformName, DateTime.UtcNow, OfferContentData.State.Unverified, content));

                    ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                }
                else
                {
                    Debug.LogWarning(string.Format("Got Content with a duplicated transaction id: {0}, ignored.", content.TransactionId));
                }
            }
        }

        /// <summary>
        /// Relayed so the presenter can mute sound while an offer video plays.
        /// </summary>
        private void OnOffersVideoShow()
        {
            if (onOffersVideoShow == null)
            {
                return;
            }

            onOffersVideoShow();
        }

        private void OnOffersVideoDismiss()
        {
            if (onOffersVideoDismiss == null)
            {
                return;
            }

            onOffersVideoDismiss();
        }
    }
}
