/*
 * A gym visitor whose behaviour is driven by a visitor quest. The quest logic is looked up or
 * created from the saved quest data when the person enters a room, or loads while not queued. The
 * quest then decides which equipment the visitor may use, whether a trainer can be assigned, and
 * what skipping all remaining objectives costs and does. State changes feed back into the quest:
 * reaching ExerciseComplete updates body shape from quest progress, and every state change
 * requests a save. Quitting hands the person to sportsman or juicer logic, which rely on the
 * Became methods here to copy the data into a new person type and inject its dependencies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using strange.framework.api;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Trainers;

namespace GalraLio.MyGym.Logic.Persons
{
    public class PersonVisitor : Person, IPersonVisitorInfo
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public LogicSportsmen LogicSportsmen { get; set; }

        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public GalraLio.MyGym.Core.Analytics.IAnalytics Analytics { get; set; }

        [Inject]
        public PlayerProfile.IPlayerProfileManager PlayerProfileManager { get; set; }

        /// <summary>
        /// When set, SetupVisitorQuest builds a predefined quest from these objectives, replacing
        /// any quest found for this visitor's id.
        /// </summary>
        public List<VisitorQuestObjectiveData> PredefinedQuestObjectives { get; set; }

        public override bool canBeTrainedByPlayer => true;

        private static readonly string visitorSpawnRoomZoneName = "visitor_spawn";
        private static readonly string visitorDespawnRoomZoneName = "visitor_despawn";
        private static readonly string visitorLobbyRoomZoneName = "visitor_lobby";
        /// <summary>
        /// Visitors idle anywhere in the room rather than in a dedicated zone.
        /// </summary>
        private static readonly string visitorIdleZoneName = RoomZone.wholeRoom;
        
        public override string spawnRoomZoneName => visitorSpawnRoomZoneName;
        public override string despawnRoomZoneName => visitorDespawnRoomZoneName;
        public override string lobbyRoomZoneName => visitorLobbyRoomZoneName;
        public override string idleZoneName => visitorIdleZoneName;

        public VisitorQuestData visitorQuestData => data.visitorQuestData;

        public bool canAssignTrainer => GetCanAssignTrainer();

        /// <summary>
        /// Trainer clients are always refused; a visitor with no quest or a completed quest is
        /// refused too; otherwise the base CanSetTask decides.
        /// </summary>
        private bool GetCanAssignTrainer()
        {
            if (this is PersonTrainerClient) return false;
            else if ( visitorQuest == null || visitorQuest.Completed ) return false;
            else return CanSetTask;
        }

        /// <summary>
        /// Skipping needs one of four workout-related states and a quest that is neither claimed
        /// nor completed.
        /// </summary>
        public bool CanSkipAll =>
        ( state == PersonState.Idle ||
          state == PersonState.WorkoutPending ||
          state == PersonState.Workout ||
          state == PersonState.ExerciseComplete ) &&
        ( visitorQuest != null && !visitorQuest.Claimed ) &&
        !visitorQuest.Completed;

        public VisitorQuestLogic visitorQuest { get; protected set; }

        /// <summary>
        /// Sums fit-buck costs of the remaining quest work, or returns 0 when skipping is not
        /// allowed.
        /// </summary>
        public int SkipAllCost {
            get {
                if ( !CanSkipAll )
                    return 0;

                int totalSkipCost = 0;

                TaskExercise exerciseTask = FindTask<TaskExercise>(true);
                bool exerciseFitBuckCounted = false;

                // Objectives that match the running exercise's equipment and tier are priced once
                // together from that exercise's time left; every other incomplete objective adds
                // its own remaining cost. Example: two matching objectives plus one other
                // incomplete one give the time-left price once plus that objective's remaining
                // cost.
                foreach ( var objective in visitorQuest.Objectives ) {

                    if ( exerciseTask != null && objective.CanUseEquipment( exerciseTask.Exercise.equipment, exerciseTask.Exercise.tier ) ) {
                        if ( !exerciseFitBuckCounted ) {
                            var itemPrice = SkipStrategy.GetSkipCost(PersonManager.SkipAllSkipSettings, TimeLeft);
                            // With no price for the time left, the flag stays unset, so the next
                            // matching objective repeats the lookup.
                            if ( itemPrice != null ) {
                                // A price without a fit-buck entry adds zero.
                                totalSkipCost += itemPrice.FitBucks()?.Amount ?? 0;

                                exerciseFitBuckCounted = true;
                            }
                        }
                    } else {
                        if ( !objective.Completed ) {
                            totalSkipCost += objective.GetRemainingSkipCost(PersonManager.SkipAllSkipSettings);
                        }
                    }
                }

                return totalSkipCost;
            }
        }

        /// <summary>
        /// The constructors hand PersonVisitorData to the base, so this cast holds for visitors
        /// built through them.
        /// </summary>
        protected PersonVisitorData data => (PersonVisitorData)base.data;

        public bool HaveVisitorCard { get; set; } = true;

        public PersonVisitor(PersonVisitorData personVisitorData) : base(personVisitorData)
        {
            // The quest is resolved later, by SetupVisitorQuest, once the person enters a room or
            // is loaded.
            this.visitorQuest = null;
        }

        protected PersonVisitor(PersonVisitorData personVisitorData, PersonVisitor convertFrom) : base(personVisitorData, convertFrom)
        {
            // A converted person keeps the same quest logic, so its progress carries over to the
            // new type.
            this.visitorQuest = convertFrom.visitorQuest;
        }

        public static Person Instantiate(PersonData personData, bool strict)
        {
            // Exact type match: data of any other type, including types derived from
            // PersonVisitorData, yields null.
            if (personData.GetType() == typeof(PersonVisitorData))
            {
                var personVisitor = personData as PersonVisitorData;
                return new PersonVisitor(personVisitor);
            }

            return null;
        }

        public PersonSportsman BecameSportsman(SportsmanType sportsmanType, out PersonVisitorData oldData, out PersonSportsmanData newData)
        {
            // The visitor is put into Leaving and announced as leaving before the replacement
            // exists; the old data is returned so the caller can swap records.
            ChangeState(PersonState.Leaving);
            CharacterLeavingRoomEvent.Send(this, false);

            oldData = this.data;

            newData = new PersonSportsmanData(this.data, sportsmanType);
            // A new sportsman always starts with the Fit body type.
            newData.appearance.bodyType = PersonAppearance.BodyType.Fit;
            PersonSportsman newPersonSportsman = new PersonSportsman(newData, this);
            // The new person is created with new, so its [Inject] members stay empty until the
            // binder injects them here.
            Binder.injector.Inject(newPersonSportsman, false);

            return newPersonSportsman;
        }

        public PersonJuicer BecameJuicer(out PersonVisitorData oldData, out PersonJuicerData newData)
        {
            ChangeState(PersonState.Leaving);
            CharacterLeavingRoomEvent.Send(this, false);

            oldData = this.data;

            // The juicer gets a fresh juice quest keyed by this person's id.
            var personJuicerData = new Data.Quests.Juicer.JuiceQuestData(id);
            newData = new PersonJuicerData(this.data, personJuicerData);
            PersonJuicer newPersonJuicer = new PersonJuicer(newData, this);
            Binder.injector.Inject(newPersonJuicer, false);

            return newPersonJuicer;
        }

        /// <summary>
        /// Unlike the other two conversions, this one neither changes state nor sends a leaving
        /// event.
        /// </summary>
        public PersonTrainerClient BecameTrainerClient(out PersonVisitorData oldData, out PersonTrainerClientData newData)
        {
            oldData = this.data;

            newData = new PersonTrainerClientData(this.data);
            PersonTrainerClient newTrainerClient = new PersonTrainerClient(newData, this);
            Binder.injector.Inject(newTrainerClient, false);

            return newTrainerClient;
        }

        /// <summary>
        /// Dereferences visitorQuest without a check, so callers are expected to test CanSkipAll
        /// first.
        /// </summary>
        public void SkipAll()
        {
            if ( state == PersonState.Workout ) {
                DoSkipExercise();
            } else if ( state == PersonState.WorkoutPending || state == PersonState.Idle ) {
                // While pending or idle, a Skipped ended-exercise event goes out for each
                // objective's exercise.
                visitorQuest.Objectives.ForEach(logic => CharacterEndedExerciseEvent.Send(this, null, logic.Exercise, data.exerciseInitiator, ExerciseFlags.Skipped));
                ResetTasks();
            } else if ( state == PersonState.ExerciseComplete ) {
                ResetTasks();
                // Passing through Idle makes the change to ExerciseComplete below a change from a
                // different state.
                ChangeState(PersonState.Idle);
            }

            visitorQuest.CompleteAllObjectives();
            // Entering ExerciseComplete with every objective done lets OnStateChanged switch the
            // body to Fit.
            ChangeState(PersonState.ExerciseComplete);
        }

        public override void OnPostCreate(EntranceMode entranceMode)
        {
            // The idle task is set before base post-create logic runs.
            SetTask(new TaskIdle());

            base.OnPostCreate(entranceMode);
        }

        public override void OnLoaded()
        {
            // Queued visitors get their quest later, in EnterRoom.
            if ( state != PersonState.InQueue ) {
                SetupVisitorQuest();
            }

            SetTask(new TaskIdle());
        }

        public override bool CanUseEquipment(Equipment equipment, int tier)
        {
            // Equipment must meet its level requirement, the quest must be active and unfinished,
            // and the quest must accept the estate type and tier.
            return equipment.meetsLevelRequirement && visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType, tier);
        }

        public override bool CanUseEquipment(Equipment equipment)
        {
            return equipment.meetsLevelRequirement && visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType);
        }

        public override QuestStage? GetQuestStage()
        {
            return visitorQuest?.QuestStage;
        }

        public override bool ClaimQuestRequest(bool forceClaim = false)
        {
            if (visitorQuest != null && visitorQuest.Completed && !visitorQuest.Claimed)
            {
                // A visitor due to become a sportsman is refused, with an event, while sportsmen
                // accept no transfers; forceClaim skips this check.
                if (!forceClaim && visitorQuest.ShouldBecomeSportsman && !LogicSportsmen.acceptsTransfers)
                {
                    CharacterCannotTransferEvent.Send(this, RoomManager.GetRoomNameOfType(RoomType.Club), typeof(PersonSportsman));
                    return false;
                }

                // The save is requested only when Claim succeeds; otherwise the method falls
                // through to false.
                if (visitorQuest.Claim()) {
                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    return true;
                }
            }
            return false;
        }

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            // Any state other than Idle drops the current selection of this character.
            if ( newState != PersonState.Idle ) {
                PersonManager.DeselectCharacterIfSelectedRequest( id );
            }

            if (newState == PersonState.ExerciseComplete) {
                // Fit is final. A completed quest gives Fit; otherwise a Default body turns
                // Moderate once half the objectives are done, with integer division: 5 objectives
                // need 5/2 = 2 completed.
                if ( data.appearance.bodyType != PersonAppearance.BodyType.Fit && visitorQuest != null ) {
                    if ( visitorQuest.Completed ) {
                        data.appearance.bodyType = PersonAppearance.BodyType.Fit;
                        CharacterAppearanceChangedEvent.Send(this);
                    } else if ( data.appearance.bodyType == PersonAppearance.BodyType.Default 
                        && visitorQuest.ObjectivesCompleted >= visitorQuest.ObjectivesCount / 2 ) {
                        data.appearance.bodyType = PersonAppearance.BodyType.Moderate;
                        CharacterAppearanceChangedEvent.Send(this);
                    }
                }
            }
            
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
        {
            base.EnterRoom(entranceMode, movementSettings);
            // The quest is resolved after the base entry logic has run.
            SetupVisitorQuest();
        }

        public override bool SelectRequest()
        {
            return isSelectable;
        }

        public override void OnSelected()
        {
            base.OnSelected();

            if (visitorQuest != null) {
                // Selecting marks the quest as seen; a visitor resting in ExerciseComplete with
                // objectives left goes back to Idle.
                visitorQuest.WasSeen();
                if ( data.state == PersonState.ExerciseComplete && !visitorQuest.Completed ) {
                    ChangeState( PersonState.Idle );
                }
            }
        }

        /// <summary>
        /// Returns false when the person cannot take a task.
        /// </summary>
        public override bool KickRequest()
        {
            if (CanSetTask)
            {
                if (visitorQuest != null) {
                    // A completed but unclaimed quest is claimed instead, forced past the transfer
                    // check, and the visitor is not kicked.
                    if (visitorQuest.Completed && !visitorQuest.Claimed) {
                        return ClaimQuestRequest(true);
                    }

                    visitorQuest.OnVisitorKick();
                    // Clearing both the logic and the saved data keeps the quest from being
                    // restored later.
                    visitorQuest = null;
                    data.visitorQuestData = null;
                }
                LeaveRoom(kicked: true);
                Analytics.GameEvent("Kick Visitor", "Level", PlayerProfileManager.level);
                return true;
            }

            return false;
        }

        public override void Quit()
        {
            // Past this check visitorQuest is dereferenced, so a quest must be set whenever
            // CanSetTask is true.
            if ( !CanSetTask ) return;

            // Read before the quest is cleared below.
            bool shouldBecomeSportsman = visitorQuest.ShouldBecomeSportsman;

            var logicVisitors = Binder.GetInstance<LogicQuests>(); // Some weird visitor bug, just reload instance to don't dig it. just to make sure
            logicVisitors.visitorQuests?.RemoveQuest(visitorQuest);
            visitorQuest = null;
            data.visitorQuestData = null;

            if ( shouldBecomeSportsman ) {
                var newSportsman = LogicSportsmen.BecameSportsman(this, SportsmanType.Sportsman_0);
                if (newSportsman != null) {
                    return;
                }
            } else {
                var juiceBarRoomName = RoomManager.GetRoomNameOfType(RoomType.JuiceBar);

                // The visitor enters the juice bar directly if there is room, or queues if the
                // queue has space. Example: 4 of 4 clients and 1 of 3 queue places gives
                // GoToQueue.
                var canEnterJuiceBar = LogicJuiceBar.GetCurrentClientsCount() < LogicJuiceBar.GetMaxClientsCount();
                var canQueue = RoomManager.GetNumberOfPersonsInQueue(juiceBarRoomName) < RoomManager.GetRoomCurrentQueueMaxPlaces(juiceBarRoomName, false);

                if ( canQueue || canEnterJuiceBar )
                {
                    var newJuicer = PersonManager.BecameJuicer(this, RoomType.JuiceBar, canEnterJuiceBar ? EntranceMode.ImmediateEntrance : EntranceMode.GoToQueue);
                    if ( newJuicer != null ) {
                        return;
                    }
                }
            }

            // Reached when no conversion produced a new person.
            LeaveRoom(kicked: false);
        }

        protected virtual void SetupVisitorQuest()
        {
            // Does nothing if a quest is already held, no quest data is saved, or quest logic is
            // unavailable.
            if ( visitorQuest == null && visitorQuestData != null && LogicQuests?.visitorQuests != null ) 
            {
                visitorQuest = LogicQuests.visitorQuests.GetVisitorQuest(visitorQuestData.visitorId);

                if ( PredefinedQuestObjectives != null ) 
                {
                    visitorQuest = LogicQuests.visitorQuests.GeneratePredefinedQuest(visitorQuestData, PredefinedQuestObjectives);
                } 
                else if ( visitorQuest == null ) 
                {
                    // A new quest is created only when the id lookup found none.
                    visitorQuest = LogicQuests.visitorQuests.NewVisitorQuest(visitorQuestData);
                }
            }
        }
    }
}
