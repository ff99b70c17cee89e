/*
 * Runs a sportsman who walks into the lobby zone, goes Idle and trains on equipment with a sport
 * exercise that can change their sportsman type. TryToUseEquipment records the sport exercise id.
 * AboutToEndExercise then applies that exercise's target type and appearance and raises
 * typeChanged. The next switch to ExerciseComplete sends the type-changed and appearance-changed
 * events and clears the flag. Selecting a person in ExerciseComplete returns them to Idle, and
 * every state change requests a save this frame.
 */
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons
{
	public class PersonSportsman : Person, IPersonSportsmanInfo
	{
		#region Fields

		protected PersonSportsmanData data => (PersonSportsmanData) base.data;

	    /// <summary>
	    /// Set in AboutToEndExercise and cleared on ExerciseComplete, so the change events fire
	    /// once per type change.
	    /// </summary>
	    private bool typeChanged = false;

		private static readonly string sportsmanSpawnRoomZoneName = "sportsman_spawn";
		private static readonly string sportsmanDespawnRoomZoneName = "sportsman_despawn";
		private static readonly string sportsmanLobbyRoomZoneName = "sportsman_lobby";
		private static readonly string sportsmanIdleZoneName = "sportsman_idle";

        #endregion

        #region Computed props

        /// <summary>
        /// A task may be set only from Spawned, Idle or ExerciseComplete, and only when there is no
        /// task or the current one can be interrupted.
        /// </summary>
        public override bool CanSetTask => (data.state == PersonState.Spawned || data.state == PersonState.Idle ||
		                                    data.state == PersonState.ExerciseComplete) &&
		                                   (task == null || task.Interruptable);

		public SportsmanType sportsmanType => data.sportsmanType;
        public int currentSportExerciseId => data.currentSportExerciseId;

	    /// <summary>
	    /// While training on a known sport exercise, this returns the type that exercise trains to;
	    /// otherwise, or when the id is not in the table, it returns the current type.
	    /// </summary>
	    public SportsmanType currentOrNextSportsmanType
	    {
	        get
	        {
	            if (isTraining && currentSportExerciseId != SportExercise.InvalidId)
	            {
	                var exercise = DataTables.instance.sportExercises.FirstOrDefault(se => se.id == currentSportExerciseId);
	                if (exercise != null)
	                {
	                    return exercise.trainTo;
	                }
	            }

	            return sportsmanType;
	        }
	    }

		public override string spawnRoomZoneName => sportsmanSpawnRoomZoneName;
		public override string despawnRoomZoneName => sportsmanDespawnRoomZoneName;
		public override string lobbyRoomZoneName => sportsmanLobbyRoomZoneName;
		public override string idleZoneName => sportsmanIdleZoneName;

		#endregion

		#region Constructors

		public PersonSportsman(PersonSportsmanData personSportsmanData) : base(personSportsmanData)
		{
		}

		public PersonSportsman(PersonSportsmanData personSportsmanData, Person convertFrom)
			: base(personSportsmanData, convertFrom)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Compares exact types, so data of a derived type yields null.
		/// </summary>
		public static Person Instantiate(PersonData personData, bool strict)
		{
			if (personData.GetType() == typeof(PersonSportsmanData))
			{
				var data = personData as PersonSportsmanData;
				var person = new PersonSportsman(data);

				return person;
			}

			return null;
		}        

		public override void OnPostCreate(EntranceMode entranceMode)
		{
		    SetTask(new TaskIdle());

            base.OnPostCreate(entranceMode);
		}

		public override void OnLoaded()
		{
	        SetTask(new TaskIdle());
		}

        /// <summary>
        /// The entrance is wrapped in a TaskDelegate around a walk to the lobby zone. Both the
        /// activated and the aborted callbacks switch to Idle and send the entered event, so an
        /// interrupted entrance still counts as entered. With no entrance mode the walk uses
        /// TaskGoto's default movement mode; ImmediateEntranceFast runs and any other mode walks.
        /// Missing movement settings fall back to the EnteringRoom balance values.
        /// </summary>
        public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
		{
		    ChangeState(PersonState.Entering);

		    var task = new TaskDelegate(new TaskDelegate.Settings
		    {
		        isInterruptable = t => true,
		        onAborted = t =>
		        {
		            ChangeState(PersonState.Idle);

                    EventSystem.StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(t.Person);
                },
		        onActivated = t =>
		        {
		            ChangeState(PersonState.Idle);

                    EventSystem.StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(t.Person);
                },
		    });
		    task.AddTask(this,
		        entranceMode != null
		            ? new TaskGoto(
		                new ZoneDestination(lobbyRoomZoneName), movementSettings  ?? 
		                DataTables.instance.balanceData.Characters.Movement.EnteringRoom, 
		                entranceMode == EntranceMode.ImmediateEntranceFast ?
		                    MovementMode.Running : 
		                    MovementMode.Walking)
		            : new TaskGoto(
		                new ZoneDestination(lobbyRoomZoneName), movementSettings ?? 
			            DataTables.instance.balanceData.Characters.Movement.EnteringRoom)
            );

		    SetTask(task);
		}

		/// <summary>
		/// Any equipment is allowed, at any tier and with no level check.
		/// </summary>
		public override bool CanUseEquipment(Equipment equipment, int tier) { return true; }
		public override bool CanUseEquipment(Equipment equipment) { return true; }

	    /// <summary>
	    /// Appearance is refreshed only on the Entering to Idle transition; reaching Idle from
	    /// ExerciseComplete leaves it unchanged.
	    /// </summary>
	    public override void OnStateChanged(PersonState oldState, PersonState newState)
	    {
	        base.OnStateChanged(oldState, newState);

	        if (newState != PersonState.Idle)
	        {
	            PersonManager.DeselectCharacterIfSelectedRequest(id);
	        }

	        if (newState == PersonState.Idle)
	        {
	            if (oldState == PersonState.Entering)
	            {
	                PersonManager.UpdateSportsmanAppearance(ref data.appearance, sportsmanType);
	                EventSystem.StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
	            }
	        }
	        else if (newState == PersonState.ExerciseComplete)
	        {
	            if (typeChanged)
	            {
	                typeChanged = false;
	                EventSystem.StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>
	                    .Send(this, sportsmanType);
	                EventSystem.StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
	            }
	        }

	        SaveRequested.Dispatch(SaveType.OnThisFrame);
	    }

		public override bool SelectRequest()
		{            
			return isSelectable;
		}

	    /// <summary>
	    /// Switching to Idle here goes through OnStateChanged, which requests a save.
	    /// </summary>
	    public override void OnSelected()
	    {
	        base.OnSelected();

	        if (data.state == PersonState.ExerciseComplete)
	        {
	            ChangeState(PersonState.Idle);
	        }
	    }

		/// <summary>
		/// Leaves right away; there is no delayed invoke.
		/// </summary>
		public override void Quit()
		{
			LeaveRoom(false);
        }

		/// <summary>
		/// Always lets the exercise end. If the recorded sport exercise trains to a different type,
		/// that type is applied, the id is reset and the appearance is updated. For example, a type
		/// A person on an exercise with trainTo B becomes B with the id set to InvalidId. When
		/// trainTo already equals the current type, the id is left set.
		/// </summary>
		public override bool AboutToEndExercise(ExerciseFlags flags)
		{
            if (currentSportExerciseId != SportExercise.InvalidId)
		    {
                var sportExercise = DataTables.instance.sportExercises.FirstOrDefault(se => se.id == currentSportExerciseId);
                if (sportExercise != null && sportExercise.trainTo != sportsmanType)
                {                    
                    data.sportsmanType = sportExercise.trainTo;
                    data.currentSportExerciseId = SportExercise.InvalidId;
                    PersonManager.UpdateSportsmanAppearance(ref data.appearance, sportsmanType);
                    typeChanged = true;
                }
            }

            return true;
		}

		/// <summary>
		/// sportExercise is read on success even when a custom duration is given, and its duration
		/// is used when none is.
		/// </summary>
		public bool TryToUseEquipment(Equipment equipment, Exercise exercise, SportExercise sportExercise, System.TimeSpan? customDuration = null)
		{
            // A person still entering can take equipment only when CanSetTask allows it, in which
            // case the pending tasks are cleared first.
            if (state == PersonState.Entering)
            {
                if (CanSetTask)
                {
                    ResetTasks();
                }
                else
                {
                    return false;
                }
            }

            if (base.TryToUseEquipment(equipment, exercise, ExerciseInitiator.Auto, customDuration ?? sportExercise.duration))
		    {
                data.currentSportExerciseId = sportExercise.id;
                SaveRequested.Dispatch(SaveType.OnThisFrame);

                return true;
		    }

		    return false;
        }

		#endregion
    }
}
