/*
 * Runs the sport-club lane quest feature. Start builds a LaneQuestManager, injects it, and relays
 * the manager's update signal and sport-club room-size changes to listeners; CleanUp removes those
 * hooks. Claim checks a quest's sportsmen and storage, then ClaimReward pays for any ignored
 * shortage, removes sportsmen, grants each reward type, completes and claims the quest, and sends
 * claim, achievement and analytics events. A separate sequence reward is drawn at random from the
 * quest count and cleared by a timed coroutine that drives the presenter's effect. Persistence
 * goes through the manager, which also receives the time passed since saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;
using UnityEngine;

using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade
{
    public class SportLaneQuestLogic : LogicComponent<SportLaneQuestPresenter, SportLaneQuestLogic>, IPersistent<LaneQuestSaveModel>
    {
        public event Action onQuestsUpdated;
        /// <summary>
        /// Keeps no handler list of its own: adding or removing a handler forwards it to
        /// SportsmanTrainingLogic, so subscribers hear that object's event directly.
        /// </summary>
        public event Action OnExerciseFinish
        {
            add { SportsmanTrainingLogic.OnExerciseFinish += value; }
            remove { SportsmanTrainingLogic.OnExerciseFinish -= value; }
        }
        public event Action<Room> onRoomSizeUpdated;

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public LogicSportsmen LogicSportsmen { get; set; }
        [Inject] public SportsmanTrainingLogic SportsmanTrainingLogic { get; set; }
        [Inject] public LogicSportAgency LogicSportAgency { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }

        /// <summary>
        /// Created in Start, so any member that reads it, including the persistence hooks, needs
        /// Start to have run first.
        /// </summary>
        public LaneQuestManager QuestManager { get; private set; }

        /// <summary>
        /// Holds the running destroy coroutine. A non-null value means a countdown is pending, and
        /// DestroyRewardInSeconds then refuses to start another.
        /// </summary>
        private IEnumerator destroyRewardJob;

        private ISkipSettings cachedCooldownSkipSettings;

        public Priority LoadPriority => Priority.Simple;
        public bool IsClubInEditMode => EquipmentManager.isInEditMode;
        public bool IsTutorialQuest => QuestManager.IsCurentQuestTutorial;
        public LaneQuestLogic CurrentLaneQuest => QuestManager.CurrentLaneQuest;
        /// <summary>
        /// True once the sport club room has an ExpandLevel above zero.
        /// </summary>
        public bool CanUseMyFeature => RoomManager.Get<SportClubRoom>().ExpandLevel > 0;

        public string PropertyName => PropertyType.Name;
        public Type PropertyType => typeof( LaneQuestManager.LaneQuestPersistentData );

        public bool IsLaneQuestTutorialRunning => LogicTutorial.IsTutorialRunning<Scenarios.Tutorial.Sequences.SportClubTutorialSequence>();

        public ISkippable CurrentStateSkippable => QuestManager.CurrentSkippable;

        public float Progress => GetProgress();

        /// <summary>
        /// Built from balance data on the first read and reused on later reads.
        /// </summary>
        public ISkipSettings CooldownSkipSettings => cachedCooldownSkipSettings ?? (cachedCooldownSkipSettings = new BalanceDataSkipSettings( DataTables.instance.balanceData.Quests.LaneQuests.cooldownQuestSkipSettings ));

        /// <summary>
        /// Read through CurrentLaneQuest on every access, so it follows whichever lane quest the
        /// manager currently holds.
        /// </summary>
        List<SingleSportLaneQuest> Quests => CurrentLaneQuest.GetQuestList();

        public Reward SequenceReward { get; private set; }

        protected override void Start()
        {
            base.Start();

            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event += OnRoomSizeUpdated;

            QuestManager = new LaneQuestManager();
            // The manager is injected right after construction, before the listener below is
            // attached to it.
            Binder.injector.Inject( QuestManager, false );

            // Re-raises the manager's update as this component's own onQuestsUpdated. The
            // null-conditional call means having no subscriber does nothing.
            QuestManager.onQuestsUpdated.AddListener( () => onQuestsUpdated?.Invoke() );
        }
        protected override void CleanUp()
        {
            base.CleanUp();
            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event -= OnRoomSizeUpdated;
            // Goes through Quests, so the manager must still hold a current lane quest when
            // cleanup runs.
            foreach ( var quest in Quests ) quest.Unsubscribe();
        }

        #region Sequence-related methods:
        public void DestroyRewardInSeconds( float seconds )
        {
            // Starts only when no countdown is pending and a reward exists. A second call while
            // one is pending is ignored, so the first delay applies.
            if ( destroyRewardJob == null && SequenceReward != null )
            {
                destroyRewardJob = DestroyRewardJob( seconds );
                Coroutiner.StartCoroutine( destroyRewardJob );
            }
        }
        public void ResetSequenceReward()
        {
            SequenceReward = null;
        }
        public void GenerateSequenceReward()
        {
            SequenceReward = GetRandomSequenceReward();
        }
        #endregion

        #region SportLaneQuestLogic methods:
        /// <summary>
        /// Sums goal minus done over the objectives. For example, goals 5 and 3 with 2 and 3 done
        /// give 3 + 0 = 3.
        /// </summary>
        public int GetSportsmenShortage( SingleSportLaneQuest quest ) => quest.Objectives.Sum( o => o.IterationsGoal - o.IterationsDone );
        /// <summary>
        /// The objective supplies only its sportsman type; the result counts that type's sportsmen
        /// in the Idle, Entering or ExerciseComplete state.
        /// </summary>
        public int GetIterationsDone( SportObjectiveLogic<SportObjectiveData> questObjective ) => LogicSportsmen.GetSportsmanCount( questObjective.sportsmanType, null, new PersonState[] { PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete } );

        public void Claim( int questIndex, SportsmanCostUnit[] ignoredShortage )
        {
            var quest = CurrentLaneQuest.GetQuest( questIndex );
            // A questIndex that yields no quest is reported as a NullReferenceException.
            if ( quest == null )
                throw new NullReferenceException();
            // While any tutorial runs, both checks are skipped and the claim goes straight to
            // ClaimReward.
            if( !LogicTutorial.IsAnyTutorialRunning )
            {
                foreach( var objective in quest.Objectives )
                {
                    // Example: goal 5 with 3 done leaves 2 missing. An ignoredShortage entry of
                    // that type with count 2 or more passes; count 1 throws.
                    int sportsmenCountToRemove = objective.IterationsGoal - objective.IterationsDone;
                    // Throws when sportsmen are missing and there is no ignored shortage, when the
                    // ignored shortage does not list this type, or when the count it lists for this
                    // type is smaller than what is missing.
                    if( sportsmenCountToRemove > 0 && ( ignoredShortage == null || !ignoredShortage.Any( x => x.sportsmanType == objective.sportsmanType ) || ( sportsmenCountToRemove > ignoredShortage.First( x => x.sportsmanType == objective.sportsmanType ).count ) ) )
                    { throw new NeedMoreSportsmensException(); }
                };
                // Only Resource rewards need storage room. They are keyed by item id, so two
                // Resource rewards with the same itemId make ToDictionary throw.
                var storableResources = quest.rewards.Where( r => r.rewardType == SportQuestRewardType.Resource ).ToDictionary( r => r.itemId, r => r.count );
                if( storableResources.Count > 0 && !Storage.CanAcceptResourcesCompletely( storableResources ) )
                    throw new NeedMoreStorageException();
            }
            // Reached after the checks pass, or after they are skipped during a tutorial.
            ClaimReward( quest, ignoredShortage );
        }
        public bool FinishCooldownStateIfCan()
        {
            return QuestManager.FinishCooldownStateIfCan();
        }
        public void SetAutoFinishCooldownCondition( Func<bool> condition )
        {
            QuestManager.CanAutoFinishCooldown = condition;
        }
        #endregion

        #region SportLaneQuestLogic Rewarding:
        void ClaimReward( SingleSportLaneQuest quest, SportsmanCostUnit[] ignoredShortage = null )
        {
            // With no ignored shortage, nothing is paid. Otherwise the cost of the listed
            // sportsmen is spent first; if SpendMoney returns false, no sportsmen are removed and
            // no rewards are given.
            if( ignoredShortage == null || PlayerProfile.SpendMoney( LogicSportsmen.GetSportsmanCost( ignoredShortage ).ToItemPrice(), new SpendingInfo( "Sportsmen", "claim lane quest" ) ) )
            {
                foreach( var objective in quest.Objectives )
                {
                    int sportsmenCountToRemove = ignoredShortage == null ? objective.IterationsDone : ( ignoredShortage.Any( x => x.sportsmanType == objective.sportsmanType ) ? objective.IterationsGoal - ignoredShortage.First( x => x.sportsmanType == objective.sportsmanType ).count : objective.IterationsDone );
                    if( sportsmenCountToRemove > 0 )
                    {
                        LogicSportsmen.RemoveSportsmen( objective.sportsmanType, sportsmenCountToRemove, new SpendingInfo( "LaneQuest", objective.sportsmanType.ToString() ) );
                    }
                };
                // Shared tag for the coin, platinum and resource grants. Fitbucks use their own
                // tag.
                var spendingInfo = new SpendingInfo( "LaneQuest", quest.questTypeId );

                // These totals feed only the analytics event. FitPoints and Fitbucks are granted
                // but not counted.
                var platinumReward = 0;
                var coinReward = 0;
                var resourceReward = 0;
                var xpReward = 0;

                foreach( var r in quest.rewards )
                {
                    switch( r.rewardType )
                    {
                        case SportQuestRewardType.Coin:
                            Rewarder.GiveReward( new CurrencyReward( r.count.Of<GalraLio.MyGym.Logic.Currencies.Coins>(), spendingInfo, false ) );
                            coinReward += r.count;
                            break;
                        case SportQuestRewardType.Platinum:
                            Rewarder.GiveReward( new CurrencyReward( r.count.Of<GalraLio.MyGym.Logic.Currencies.Platinum>(), spendingInfo, false ) );
                            platinumReward += r.count;
                            break;
                        case SportQuestRewardType.Resource:
                            Rewarder.GiveReward( new ResourcesReward( r.itemId, r.count, spendingInfo, true ) );
                            resourceReward += r.count;
                            break;
                        case SportQuestRewardType.Experience:
                            Rewarder.GiveReward( new ExpReward( r.count ) );
                            xpReward += r.count;
                            break;
                        case SportQuestRewardType.FitPoints:
                            PlayerProfile.AddFitPoints( r.count );
                            break;
                        case SportQuestRewardType.Fitbucks:
                            Rewarder.GiveReward( new CurrencyReward( r.count.Of<Currencies.FitBucks>(), new SpendingInfo( "LaneQuest", "Reward" ), false ) );
                            break;
                        default:
                            // An unknown reward type is logged and skipped; the remaining rewards
                            // and the claim still go ahead.
                            Debug.LogError( "Error RewardType " + r.rewardType );
                            break;
                    }
                }

                // The lane quest and the quest's position are read before the quest is completed
                // and claimed, and both are sent with the claim event.
                var currentLaneQuest = CurrentLaneQuest;
                var index = CurrentLaneQuest.GetQuestList().IndexOf( quest );

                // Completes any unfinished objectives, so the quest counts as completed before
                // Claim marks it.
                quest.ForceComplete();
                quest.Claim();

                StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Send( currentLaneQuest, index );

                StaticEvent<Achievements.CompleteLaneQuest.Delegate>.Send();

                Analytics.GameEvent( "SportLaneQuestComplete",
                new GameEventParam( "Level", PlayerProfile.level ),
                new GameEventParam( "Reward Platinum amount", platinumReward ),
                new GameEventParam( "Reward XP amount", xpReward ),
                new GameEventParam( "Reward Coins amount", coinReward ),
                new GameEventParam( "Reward Resource amount", resourceReward ),
                new GameEventParam( "QuestType", quest.questTypeId )
                );
            }
        }
        Reward GetRandomSequenceReward()
        {
            var questsCount = Quests.Count;
            if( questsCount > 0 )
            {
                var cost = new Cost();

                // Random.value lies in the range 0 to 1, so each currency comes up about half the
                // time. The amount equals the quest count: 4 quests give either 4 platinum or 4
                // FitBucks.
                if( UnityEngine.Random.value < 0.5 )
                {
                    return  new CurrencyReward( questsCount.Of<Currencies.Platinum>(), new SpendingInfo( "LaneQuestReward", "" ), false );
                }

                return new CurrencyReward( questsCount.Of<Currencies.FitBucks>(), new SpendingInfo( "LaneQuestReward", "" ), false );
            }
            // Null when the lane quest has no quests. DestroyRewardInSeconds then has nothing to
            // clear.
            return null;
        }
        #endregion

        float GetProgress()
        {
            // Fraction of quests claimed, e.g. 2 of 5 gives 0.4. An empty list gives 0 rather than
            // dividing by zero.
            return Quests.Count > 0 ? ( float )Quests.Count( q => q.Claimed ) / Quests.Count : 0f;
        }

        IEnumerator DestroyRewardJob( float seconds )
        {
            yield return null;

            // The presenter effect gets the same duration as the wait that follows it.
            presenter.TakeRewardFX( seconds );
            yield return new WaitForSeconds( seconds );

            // Clearing the job reference lets DestroyRewardInSeconds start a new countdown later.
            destroyRewardJob = null;
            SequenceReward = null;

            // The presenter is refreshed only if one is still attached after the wait.
            presenter?.UpdateReward();
        }

        private void OnRoomSizeUpdated( Room room )
        {
            // Size changes of other room types are not forwarded.
            if( room.Type == RoomType.SportClub )
            {
                onRoomSizeUpdated?.Invoke( room );
            }
        }
        #region Tutorial

        public void StartTutorQuest()
        {
            QuestManager.StartTutorialQuest();
        }

        #endregion

        #region Persistence

        void IPersistent.InitDefaultData()
        {
        }

        bool IPersistent<LaneQuestSaveModel>.Deserialize( LaneQuestSaveModel obj )
        {
            // A null save model counts as a successful load and leaves the manager as Start built
            // it.
            if( obj == null ) return true;
            QuestManager.RestoreData( obj );
            return true;
        }

        LaneQuestSaveModel IPersistent<LaneQuestSaveModel>.Serialize()
        {
            return QuestManager.GetPersistentData();
        }

        void IPersistent.OnPreLoad() { }

        void IPersistent.OnLoaded( bool success ) { }

        void IPersistent.OnPostLoad( TimeSpan timePassedSinceSave, DateTime loadTimeUTC )
        {
            // Passes the time elapsed since the save to the manager's timer.
            QuestManager.PushTimer( timePassedSinceSave );
        }

        void IPersistent.OnLoadSkipped() { }
        #endregion
    }

    /// <summary>
    /// Empty marker exceptions. Claim throws NeedMoreSportsmensException and
    /// NeedMoreStorageException so callers can tell the two failures apart.
    /// </summary>
    public class NeedMoreBucksException : Exception { }
    public class NeedMoreStorageException : Exception { }
    public class QuestNotCompletedException : Exception { }
    public class NeedMoreSportsmensException : Exception { }
}
