/*
 * A sportsman character that changes type by finishing sport exercises and uses its own room
 * zones. TryToUseEquipment records the chosen sport exercise id; when the exercise is about to
 * end, AboutToEndExercise switches the stored type to the exercise's trainTo type, updates
 * appearance and sets a flag. OnStateChanged consumes that flag when the state becomes
 * ExerciseComplete, sends SportsmanTypeChangedEvent and an appearance event, and schedules a save
 * on every state change.
 */
using System.Linq;

using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;

using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;

using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons
{
	public class PersonSportsman : Person,
		IPersonSportsmanInfo
	{
		private static readonly string sportsmanSpawnRoomZoneName = "sportsman_spawn";
		private static readonly string sportsmanDespawnRoomZoneName = "sportsman_despawn";
		private static readonly string sportsmanLobbyRoomZoneName = "sportsman_lobby";
		private static readonly string sportsmanIdleZoneName = "sportsman_idle";

		/// <summary>
		/// A new task may be set only in Initialization, Idle or ExerciseComplete, and only when
		/// there is no task or the current one is interruptable.
		/// </summary>
		public override bool canSetTask
		{
			get => (data.state == PersonState.Initialization
					|| data.state == PersonState.Idle
					|| data.state == PersonState.ExerciseComplete)
					&& (task == null || task.interruptable);
		}

		/// <summary>
		/// Set by AboutToEndExercise and cleared when OnStateChanged reaches ExerciseComplete, so
		/// the type change event is sent once per changed exercise.
		/// </summary>
		private bool typeChanged = false;

		#region Properties

		protected new PersonSportsmanData data => (PersonSportsmanData) base.data;

		public SportsmanType sportsmanType => data.sportsmanType;
		public int currentSportExerciseId => data.currentSportExerciseId;

		/// <summary>
		/// While training on a known sport exercise this returns the type it trains to, otherwise
		/// the stored type, showing the result before the change is applied.
		/// </summary>
		public SportsmanType currentOrNextSportsmanType
		{
			get
			{
				if (isTraining && currentSportExerciseId != SportExercise.InvalidId)
				{
					var sportExercise = DataTables.instance.sportExercises.FirstOrDefault(se => se.id == currentSportExerciseId);
					if (sportExercise != null)
					{
						return sportExercise.trainTo;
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

		public PersonSportsman(IPersonManager personManager, PersonSportsmanData personSportsmanData) : base(personManager, personSportsmanData)
		{
		}

		public PersonSportsman(IPersonManager personManager, PersonSportsmanData personSportsmanData, Person convertFrom) : base(personManager, personSportsmanData, convertFrom)
		{
		}

		/// <summary>
		/// Only data whose runtime type is exactly PersonSportsmanData produces a sportsman; any
		/// other data, subclasses included, returns null.
		/// </summary>
		public static Person Instantiate(IPersonManager personManager, PersonData personData, bool strict)
		{
			if (personData.GetType() == typeof(PersonSportsmanData))
			{
				var data = personData as PersonSportsmanData;
				return new PersonSportsman(personManager, data);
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
		/// The person stays Entering until the go-to task finishes or is aborted; both outcomes set
		/// Idle and send CharacterEnteredRoomEvent, so listeners hear of it even if the walk is cut
		/// short.
		/// </summary>
		public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
		{
			ChangeState(PersonState.Entering);

			var taskDelegate = new TaskDelegate(
				new TaskDelegate.Settings
				{
					isInterruptable = (task) => true,
					
					onAborted = (task) =>
					{
						ChangeState(PersonState.Idle);
						CharacterEnteredRoomEvent.Send(task.person);
					},
					
					onActivated = (task) =>
					{
						ChangeState(PersonState.Idle);
						CharacterEnteredRoomEvent.Send(task.person);
					}
				}
			);

			// With no entrance mode the sportsman walks to the lobby zone; with one it is placed
			// by teleport, the fast variant only for ImmediateEntranceFast. Missing movement
			// settings fall back to the balance data entering-room settings.
			taskDelegate.AddTask (this, entranceMode == null ?
				new TaskGoto (
					new CharacterDestination(lobbyRoomZoneName, 0f),
					movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom,
					false
				) :
				new TaskGoto (
					new CharacterDestination( lobbyRoomZoneName, 0f),
					movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom, 
					entranceMode.Value != EntranceMode.ImmediateEntranceFast ? MovementMode.PositioningTeleport : MovementMode.PositioningTeleportFast,
					false
				)
			);

			SetTask(taskDelegate);
		}

		public override bool CanUseEquipment(Equipment equipment, int tier)
		{
			return true;
		}

		public override bool CanUseEquipment(Equipment equipment)
		{
			return true;
		}

		public override void OnStateChanged( PersonState oldState, PersonState newState )
		{
			base.OnStateChanged(oldState, newState);

			if (newState != PersonState.Idle)
			{
				personManager.DeselectCharacterIfSelectedRequest(id);
			}

			if (newState == PersonState.Idle)
			{
				switch (oldState)
				{
					// Leaving Initialization for Idle refreshes the appearance for the current
					// type.
					case PersonState.Initialization:
						personManager.UpdateSportsmanAppearance(ref data.appearance, sportsmanType);
						CharacterAppearanceChangedEvent.Send(this);
						break;
				}
			}
			else if (newState == PersonState.ExerciseComplete && typeChanged)
			{
				typeChanged = false;
				SportsmanTypeChangedEvent.Send(this, sportsmanType);
				CharacterAppearanceChangedEvent.Send(this);
			}

			// A save is scheduled on every state change.
			personManager.gameCore.ScheduleSave();
		}

		public override bool SelectRequest()
		{
			return isSelectable;
		}

		public override void OnSelected()
		{
			base.OnSelected();

			// Selecting a sportsman that finished an exercise moves it back to Idle.
			if (data.state == PersonState.ExerciseComplete)
			{
				ChangeState(PersonState.Idle);
			}
			
		}

		public override void Quit()
		{
			LeaveRoom(/* wait */ false);
		}

		/// <summary>
		/// Always returns true; the type only changes when the recorded exercise is found and
		/// trains to a different type, and then the recorded id is cleared.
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
					personManager.UpdateSportsmanAppearance(ref data.appearance, sportsmanType);
					typeChanged = true;
				}
			}

			return true;
		}

		public bool TryToUseEquipment(Equipment equipment, Exercise exercise, SportExercise sportExercise, System.TimeSpan? customDuration = null)
		{
			// A sportsman still initializing drops its tasks first if allowed; otherwise the
			// request fails.
			if( state == PersonState.Initialization)
			{
				if( canSetTask)
				{
					ResetTasks();
				}
				else
				{
					return false;
				}
			}

			// Uses the sport exercise's duration unless a custom one is given; the exercise id is
			// recorded only when the base attempt succeeds, for AboutToEndExercise to read later.
			if(TryToUseEquipment(equipment, exercise, ExerciseInitiator.Player, (customDuration == null ? sportExercise.duration : customDuration.Value)))
			{
				data.currentSportExerciseId = sportExercise.id;
				personManager.gameCore.ScheduleSave();
				return true;
			}

			return false;
		}

		
	}
}
