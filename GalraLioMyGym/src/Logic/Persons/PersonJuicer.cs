/*
 * Runs a visitor that enters a room immediately, sits on equipment there and drinks, tied to a
 * juice quest that it looks up or creates on entry or load. EnterRoom and OnLoaded call
 * SetupJuiceQuest. After that, state changes drive the flow: reaching Idle starts a delayed search
 * for equipment, and reaching ExerciseComplete queues a delayed LeaveRoom. When the drinking
 * exercise is about to end or is skipped, the running TaskExercise is switched to the quest's
 * completion exercise instead of ending. Kicking is allowed only before drinking starts and drops
 * the quest; claiming a completed quest skips the running exercise.
 */
using System;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Logic.Persons
{
	public class PersonJuicer : Person, IPersonJuicerInfo
    {
	    #region Injects

        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
	    public IAnalytics Analytics { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// The constructors hand a PersonJuicerData to the base, so this cast matches the data
        /// given at construction.
        /// </summary>
        protected PersonJuicerData data => (PersonJuicerData) base.data;

        private static readonly string juicerSpawnRoomZoneName = "juicer_spawn";
        private static readonly string juicerDespawnRoomZoneName = "juicer_despawn";
        private static readonly string juicerLobbyRoomZoneName = "juicer_lobby";
        /// <summary>
        /// The idle zone is the whole room, not a named zone like the spawn, despawn and lobby
        /// zones.
        /// </summary>
        private static readonly string juicerIdleZoneName = RoomZone.wholeRoom;

        #endregion

        #region Computed Props

	    /// <summary>
	    /// Idle behaviour is replaced by TryToSitOnStool, which OnStateChanged starts on every
	    /// switch to Idle.
	    /// </summary>
	    public override bool CanPerformIdleRoutines => false;

        public override string spawnRoomZoneName => juicerSpawnRoomZoneName;
        public override string despawnRoomZoneName => juicerDespawnRoomZoneName;
        public override string lobbyRoomZoneName => juicerLobbyRoomZoneName;
        public override string idleZoneName => juicerIdleZoneName;

        public JuiceQuestData juiceQuestData => data.juiceQuestData;

        /// <summary>
        /// True while in Workout on either the quest's drink exercise or its completion exercise;
        /// KickRequest uses it so a person can be kicked only before drinking begins. The
        /// juiceQuest null check comes first, so its ids are never read when there is no quest.
        /// </summary>
        public bool drinkStarted => state == PersonState.Workout && juiceQuest != null &&
                                   (workoutExercise.id == juiceQuest.ExerciseId ||
                                    workoutExercise.id == juiceQuest.ExerciseCompleteId);

        public JuiceQuestLogic juiceQuest { get; protected set; }

        #endregion

        #region Constructors

        public PersonJuicer(PersonJuicerData personJuicerData) : base(personJuicerData)
        {
            juiceQuest = null;
        }

        public PersonJuicer(PersonJuicerData personJuicerData, Person convertFrom)
            : base(personJuicerData, convertFrom)
        {
            juiceQuest = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the running exercise and gives it a new length, for example 2.5 becomes a 2.5
        /// second TimeSpan. Returns false when the person is not in Workout or has no TaskExercise.
        /// </summary>
        public bool Drink(Exercise exercise, float drinkSeconds)
        {
            var duration = TimeSpan.FromSeconds(drinkSeconds);

            if (state == PersonState.Workout)
            {
                var task = FindTask<TaskExercise>(true);
                if (task != null)
                {
                    task.SwitchExercise(exercise, duration);

                    return true;
                }
            }

            return false;
        }

	    /// <summary>
	    /// Clears the saved quest data as well as the live reference, because SetupJuiceQuest
	    /// rebuilds a quest whenever juiceQuestData is non-null.
	    /// </summary>
	    public void RemoveQuest()
	    {
	        juiceQuest = null;
	        data.juiceQuestData = null;
	    }

	    /// <summary>
	    /// Compares exact types, so data of a type derived from PersonJuicerData yields null.
	    /// </summary>
	    public static Person Instantiate(PersonData personData, bool strict)
	    {
            if (personData.GetType() == typeof(PersonJuicerData))
            {
                var data = personData as PersonJuicerData;
                var person = new PersonJuicer(data);

                return person;
            }

	        return null;
	    }

        public override void OnPostCreate(EntranceMode entranceMode)
        {
            SetTask(new TaskIdle());

            base.OnPostCreate(entranceMode);
        }

        /// <summary>
        /// A person still waiting in the queue gets no quest here; EnterRoom sets it up once the
        /// person enters.
        /// </summary>
        public override void OnLoaded()
        {
	        if (state != PersonState.InQueue)
	        {
	            SetupJuiceQuest();
	        }

            SetTask(new TaskIdle());
        }

	    /// <summary>
	    /// Marks the person as queued and walks them to the queue zone with the queue movement
	    /// settings.
	    /// </summary>
	    protected override void EnterRoomQueue(string roomNameQueueZone, bool run)
	    {
	        ChangeState(PersonState.InQueue);
	        SetTask(new TaskGoto(new ZoneDestination(roomNameQueueZone),
	            DataTables.instance.balanceData.Characters.Movement.MoveInQueue,
	            MovementMode.Walking));
        }

        /// <summary>
        /// Any entrance mode or movement settings passed in are ignored: entry is always immediate,
        /// and the quest is set up afterwards.
        /// </summary>
        public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
        {
            // Skip entrance
            base.EnterRoom(EntranceMode.ImmediateEntrance);

	        SetupJuiceQuest();
        }

        /// <summary>
        /// A click on a person still entering speeds them up to running for a limited time.
        /// Selection itself succeeds only in Workout or ExerciseComplete.
        /// </summary>
        public override bool SelectRequest()
        {
	        if (state == PersonState.Entering)
	        {
	            var task = FindTask<TaskGoto>(true);
	            if (task != null)
	            {
	                task.ChangeMovementMode(MovementMode.Running,
	                    DataTables.instance.balanceData.Characters.Movement.temporarySpeedUpDuration);
	            }
	        }

			return state == PersonState.Workout || state == PersonState.ExerciseComplete;
	    }

        public override void OnSelected()
        {
            base.OnSelected();

	        juiceQuest?.WasSeen();
        }

        /// <summary>
        /// A loaded state does not go through OnStateChanged, so the Idle and ExerciseComplete
        /// reactions are repeated here.
        /// </summary>
        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);

            if (state == PersonState.Idle)
            {
                // Try sit on stool
                TryToSitOnStool();
            }
            else if (state == PersonState.ExerciseComplete)
            {
                // Leave room
                Quit();
            }
        }

		/// <summary>
		/// Returns whether the exercise may end. For the drink exercise it returns false when the
		/// switch to the completion exercise succeeds, so the task goes on with that exercise. A
		/// failed switch returns true and lets the exercise end.
		/// </summary>
		public override bool AboutToEndExercise(ExerciseFlags flags)
		{
		    if (data.state == PersonState.Workout)
		    {
		        if (juiceQuest != null && data.workoutExercise.id == juiceQuest.ExerciseId)
		        {
		            return !SwitchToDrinkCompleteExercise();
		        }
		    }

            return true;
        }

	    /// <summary>
	    /// LeaveRoom runs through a delayed invoke rather than inline, including when Quit is
	    /// called from inside OnStateChanged.
	    /// </summary>
	    public override void Quit()
		{
            Coroutiner.DelayedInvoke(() =>
			{
				LeaveRoom(false);
            });
		}

	    /// <summary>
	    /// The quest is removed before DoSkipExercise. With juiceQuest already null, the override
	    /// falls through to the base skip instead of switching to the completion exercise.
	    /// </summary>
	    public override bool KickRequest()
	    {
	        if (state == PersonState.Workout && !drinkStarted)
	        {
	            juiceQuest?.Remove();
                RemoveQuest();

                DoSkipExercise();

                Analytics.GameEvent("Kick Juicer", new GameEventParam("Level", PlayerProfile.level));

                return true;
	        }

	        return false;
	    }

	    /// <summary>
	    /// Equipment counts as usable only by its level requirement; the tier is not checked.
	    /// </summary>
	    public override bool CanUseEquipment(Equipment equipment, int tier) { return equipment.meetsLevelRequirement; }
	    public override bool CanUseEquipment(Equipment equipment) { return equipment.meetsLevelRequirement; }
        public override QuestStage? GetQuestStage() { return juiceQuest?.QuestStage; }

	    /// <summary>
	    /// Only a completed quest whose Claim succeeds counts. A running exercise is then skipped,
	    /// and a save is requested for this frame.
	    /// </summary>
	    public override bool ClaimQuestRequest(bool forceClaim = false)
	    {
	        if (juiceQuest != null && juiceQuest.Completed)
	        {
	            if (juiceQuest.Claim())
	            {
	                var task = FindTask<TaskExercise>(true);
	                if (task != null)
	                {
	                    DoSkipExercise();
	                }

	                SaveRequested.Dispatch(SaveType.OnThisFrame);

	                return true;
	            }
	        }

	        return false;
	    }

        /// <summary>
        /// Every state other than Idle and ExerciseComplete deselects the person. A save is
        /// requested on every change.
        /// </summary>
        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            if (newState == PersonState.Idle)
            {
                TryToSitOnStool();
            }
            else if (newState == PersonState.ExerciseComplete)
            {
                Quit();
            }
            else
            {
                PersonManager.DeselectCharacterIfSelectedRequest(id);
            }

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

	    /// <summary>
	    /// Skipping the drink exercise moves on to the completion exercise. The base skip runs only
	    /// when this is not the drink exercise or the switch fails.
	    /// </summary>
	    public override void DoSkipExercise()
	    {
	        if (juiceQuest != null && data.workoutExercise.id == juiceQuest.ExerciseId)
	        {
	            if (SwitchToDrinkCompleteExercise())
	            {
	                return;
	            }
            }

	        base.DoSkipExercise();
        }

	    #region private

	    /// <summary>
	    /// The search is deferred through the coroutiner. It takes the first equipment in this room
	    /// type that is usable and meets the level requirement, and starts that equipment's first
	    /// exercise. If none is found, it logs a warning and quits.
	    /// </summary>
	    private void TryToSitOnStool()
        {
            Coroutiner.DelayedInvoke(() =>
            {
                var equipment = EquipmentManager.Equipments.Values.FirstOrDefault(x => x.roomName == roomType && x.isUsable && x.meetsLevelRequirement);
                if (equipment != null)
                {
                    PersonManager.UseEquipmentRequest(this, equipment, equipment.estateType.exercises[0], ExerciseInitiator.Auto);
                }
                else
                {
                    Debug.LogWarning("Logic warning: Juicer cannot find usable and free equipment upon reaching room. Will quit now!");
	                Quit();
                }
            });
        }

	    /// <summary>
	    /// Does nothing once a quest is attached, or when there is no quest data or quest system.
	    /// It reuses a quest registered under the juicer id before creating a new one from the
	    /// data.
	    /// </summary>
	    private void SetupJuiceQuest()
	    {
	        if (juiceQuest == null && juiceQuestData != null && LogicQuests?.juiceQuests != null)
	        {
	            juiceQuest = LogicQuests.juiceQuests.GetQuest(juiceQuestData.juicerId);
	            if (juiceQuest == null)
	            {
	                juiceQuest = LogicQuests.juiceQuests.NewQuest(juiceQuestData);
	            }
	        }
	    }

	    /// <summary>
	    /// Logs an error and returns false only when the quest, the completion exercise or the
	    /// TaskExercise is missing. Once a task is found, SwitchExercise's result is returned as
	    /// is. The log shows -1 as the id when there is no quest.
	    /// </summary>
	    private bool SwitchToDrinkCompleteExercise()
	    {
	        Exercise tempExercise;
	        if (juiceQuest != null && DataTables.instance.exercises.TryGetValue(juiceQuest.ExerciseCompleteId, out tempExercise))
	        {
	            var task = FindTask<TaskExercise>(true);
	            if (task != null)
	            {
	                return task.SwitchExercise(tempExercise);
	            }
	        }

	        Debug.LogErrorFormat(
	            "Failed to switch to 'Drink complete exercise'. Not running TaskExercise task or juiceQuest is null, or required exercise in exercises table. Person id: {0}, Complete exercise id: {1}.",
	            id, juiceQuest != null ? juiceQuest.ExerciseCompleteId : -1);

	        return false;
	    }

        #endregion

        #endregion
    }
}
