/*
 * Plays a repeatable scripted scene in which a new trainer arrives at the Club room. Init finds
 * the room, and Start queues every step before handing control to the base class, which runs them
 * in order. The steps share roomName, trainer and inQueuePersons: a car cut scene plays, a trainer
 * is created, queued visitors turn to him and applaud, he walks in, and the player is offered a
 * rename. CommonFinalizer restores camera, HUD and room switching at the last step and again in
 * CompleteSequence, which also re-enables saving.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Trainers.Facade;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceNewTrainer : TutorSequenceBase
	{
		[Inject]
		public IRoomManager RoomManager { get; set; }
		
		[Inject]
		public IPersonManager PersonManager { get; set; }
		
		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }
		
		[Inject]
		public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
		
		[Inject]
		public CutScenesDirector CutScenesDirector { get; set; }
		
		[Inject]
		public LogicTrainers LogicTrainers { get; set; }
		
		/// <summary>
		/// Set by Init; null makes Init fail and the first step break.
		/// </summary>
		private string roomName;
		/// <summary>
		/// Stays null if CreateTrainer fails, which makes the greeting step break.
		/// </summary>
		private PersonTrainer trainer;
		/// <summary>
		/// Filled only when the trainer was created; later steps reuse this same set of persons.
		/// </summary>
		private Person[] inQueuePersons;
		
		public override string ID => "TutorSequenceNewTrainer";
		public override bool IsNeeded => false;
		public override bool IsRepeatable => true;
		public override bool NeedBlockGameSave => false;
		public override bool NeedBlockHUD => true;
		
		public override bool Init()
		{
			if (!base.Init()) { return false; }
			
			roomName = RoomManager.GetRoomNameOfType(RoomType.Club);
			
			if (roomName == null) { return false; }
			
			// The sequence is repeatable, so a trainer left over from an earlier run must not
			// satisfy the greeting step's null check.
			trainer = null;
			
			return true;
		}
		
		public override void Start()
		{
			#region Room Activation
			
			AddStep()
				.DebugName("Activate Room")
				.BreakAtStartIf(() => roomName == null, true)
				.Do(() =>
				{
					Presenter.LockCamera(true);
					Presenter.ShowBlockRect(false);
					
					// A transition is requested only when needed, but the Until below still waits
					// until the active room matches.
					if (RoomManager.ActiveRoomName != roomName)
					{
						RoomManager.TransitionToRoomRequest(roomName);
					}
				})
				.Until(() => RoomManager.ActiveRoomName == roomName)
				.DoAtFinish(() =>
				{
					// Room switching stays blocked for the rest of the scene until CommonFinalizer
					// allows it again.
					RoomManager.AllowRoomsActivation(false);
				});
			
			#endregion
			
			#region Trainer Enters
			
			AddStep()
				.DebugName("Trainer's car arrives to gym")
				.ZoomCamera(() => 0.8f, false)
				.Do(() =>
				{
					CutScenesDirector.Run("Car");
				});
			
			AddStep()
				.DebugName("Trainer gets out of car")
				.Delay(7f)
				.Do(() =>
				{
					// The existing trainers are counted before the new one is created, so the
					// count picks the name entry.
					var trainers = LogicTrainers.Trainers.ToArray();
					
					TrainerName trainerNameData;
					// With 2 existing trainers, key 2 is looked up, and the fallback name is
					// "Trainer 2".
					var trainerName = DataTables.instance.trainerNames.TryGetValue(trainers.Length, out trainerNameData)
						? trainerNameData.name
						: "Trainer " + trainers.Length;
					
					trainer = PersonManager.CreateTrainer(roomName, Person.EntranceMode.NoMove, trainerName, null);
					
					if (trainer != null)
					{
						var trainerDestination = new CharacterDestination(trainer, 1f);
						
						// ToArray takes a snapshot, so the applaud and release steps act on
						// exactly the persons who were made to look.
						inQueuePersons = SelectInQueuePersons().ToArray();
						
						foreach (var person in inQueuePersons)
						{
							// The task never finishes and accepts interruption, so each person
							// keeps facing the trainer until a later step replaces or resets it.
							person.SetTask(new TaskDelegate(new TaskDelegate.Settings
							{
								isInterruptable = (task) => true,
								onActivated = (task) =>
								{
									StaticEvent<CharacterLookAtEvent.Delegate, Person, CharacterDestination, System.Action>.Send(person, trainerDestination, null);
								},
								onUpdate = (task, dt) => Task.UpdateResult.Running,
							}));
						}
						
						// An endless hold task keeps the trainer still until the greeting step
						// resets his tasks.
						trainer.AddTask(new TaskDelegate(new TaskDelegate.Settings
						{
							isInterruptable = (task) => true,
							onUpdate = (task, dt) => Task.UpdateResult.Running,
						}));
					}
				});
			
			AddStep()
				.DebugName("Trainers greeting")
				.BreakAtStartIf(() => trainer == null, true)
				.Delay(1f)
				.Do(() =>
				{
					// The hold task is cleared first so the greeting emote is not blocked.
					trainer.ResetTasks();
					StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, System.Action>.Send(trainer, AnimationSocial.Greeting, 1, false, null);
				});
			
			AddStep()
				.DebugName("Crowd applauds")
				.Delay(1f)
				.Do(() =>
				{
					foreach (var person in inQueuePersons)
					{
						// Each person starts clapping after a random 0–0.33 s, so the crowd does
						// not clap in unison.
						var updateDelay = Random.Range(0f, 0.33f);
						// The sentinel marks "already sent"; the `> 0` check stops it from being
						// decremented further.
						const float stopDelay = float.MinValue;
						
						person.SetTask(new TaskDelegate(new TaskDelegate.Settings
						{
							isInterruptable = (task) => true,
							onUpdate = (task, dt) =>
							{
								if (updateDelay > 0)
								{
									updateDelay -= dt;
								}
								
								// Example: with a delay of 0.2 and dt of 0.1, the delay goes 0.1,
								// then 0.0; the emote is sent on that frame and then never again,
								// because the delay becomes the sentinel.
								if (updateDelay <= 0 && updateDelay > stopDelay)
								{
									StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, System.Action>.Send(person, AnimationSocial.Applaud_1, -1, false, null);
									updateDelay = stopDelay;
								}
								
								return Task.UpdateResult.Running;
							},
						}));
					}
				});
			
			AddStep()
				.DebugName("Trainer gets into gym")
				.Delay(1.75f)
				.Do(() =>
				{
					foreach (var person in inQueuePersons)
					{
						// Stopping and clearing tasks ends the endless look and applaud tasks so
						// visitors go back to normal behaviour.
						StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
						person.ResetTasks();
					}
					
					// The step waits until the trainer reaches Idle after entering.
					trainer.EnterRoom(Person.EntranceMode.ImmediateEntranceFast, null);
				})
				.Until(() => trainer.state == PersonState.Idle);
			
			AddStep()
				.DebugName("Set name for trainer")
				.Delay(2f)
				.ShowTutorialMessage("Set name for trainer", true, null)
				.Do(() =>
				{
					// Confirming opens the trainer's info panel with name input on; the rename
					// happens there, not in this sequence.
					Presenter.gui.confirmWnd.OnCustom(Loc.Get("idNewTrainer"), Loc.Get("idTrainerRenameRequest"));
					Presenter.gui.confirmWnd.OnConfirm = () =>
					{
						Presenter.gui.trainerInfo.ShowTrainer(trainer);
						Presenter.gui.trainerInfo.SetInputMode(true);
					};
					// Control is restored here while the dialog is still up; CompleteSequence
					// calls CommonFinalizer again.
					CommonFinalizer();
				});
			
			#endregion
			
			// Must come after every AddStep, because the base Start refuses to run with no steps.
			base.Start();
		}
		
		protected override void CompleteSequence()
		{
			CommonFinalizer();
			base.CompleteSequence();
			// Saving is re-enabled only after the base has reset and notified its finish
			// listeners.
			ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled, Core.Saves.SaveBlockingContext.TrainerSequence);
		}
		
		#region Internal
		
		/// <summary>
		/// Persons with a Goto task are excluded because they are already moving somewhere.
		/// </summary>
		private IEnumerable<Person> SelectInQueuePersons()
		{
			// select all persons that are in queue and don't have tasks with Goto component
			return PersonManager.persons.Values.Where(p => p.roomName == roomName && p.state == PersonState.InQueue && p.FindTask<TaskGoto>(true) == null);
		}
		
		private void CommonFinalizer()
		{
			Presenter.HideRect();
			Presenter.SetHudState(true);
			Presenter.LockCamera(false);
			RoomManager.AllowRoomsActivation(true);
		}
		
		#endregion
	}
}
