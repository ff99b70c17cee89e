/*
 * Runs the level-one tutorial in which the player guides one spawned visitor through an exercise
 * and claims its quest. Init finds the club room and turns away players above level 1. Start
 * queues an ordered chain of steps and then hands them to the base class. Steps move on through
 * Until conditions or through private UnityEvents, which handlers attached by Subscribe raise from
 * static game events. The visitor, the cached equipment id and the skip flag are written by
 * earlier steps and read by later ones, so the steps must keep their order.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Rooms;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceVisitorQuest : TutorSequenceBase
	{
		/// <summary>
		/// Name of the club room found in Init; the visitor is spawned into it, so Init fails when
		/// there is none.
		/// </summary>
		private string clubRoomName;
		/// <summary>
		/// Visitor created by the spawn step; it is null before that step, and every later step and
		/// handler depends on it.
		/// </summary>
		private Person person;
		/// <summary>
		/// Id of the equipment picked by GetTargetEquip, kept so that the arrow, rect, camera and
		/// selection check all point at the same item after the first match.
		/// </summary>
		private int cachedEquipmentId = EquipmentData.InvalidId;
		/// <summary>
		/// Set when an exercise ends after the "select character" step has attached its handler;
		/// the "force complete" step then breaks at its start.
		/// </summary>
		private bool skipForceComplete;
		
		private readonly UnityEngine.Events.UnityEvent characterSelected = new UnityEngine.Events.UnityEvent();
		private readonly UnityEngine.Events.UnityEvent equipmentSelected = new UnityEngine.Events.UnityEvent();
		private readonly UnityEngine.Events.UnityEvent exerciseCompleted = new UnityEngine.Events.UnityEvent();
		private readonly UnityEngine.Events.UnityEvent visitorQuestClaimed = new UnityEngine.Events.UnityEvent();
		private readonly UnityEngine.Events.UnityEvent exerciseStarted = new UnityEngine.Events.UnityEvent();
		
		[Inject]
		public Core.Strange.Signals.UnblockSaves UnblockSaves { get; set; }
		[Inject]
		public PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }
		[Inject]
		public IRoomManager RoomManager { get; set; }
		[Inject]
		public IPersonManager PersonManager { get; set; }
		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }
		
		public override string ID => "TutorSequenceVisitorQuest";
		public override bool IsNeeded => PlayerProfile.level == 1;
		public override bool NeedBlockGameSave => true;
		public override bool IsRepeatable => false;
		public override bool NeedBlockHUD => true;
		public override bool TryToSaveAfterCompletion => false;

		/// <summary>
		/// Fails when the base init fails, when no club room exists, or when the player is past
		/// level 1, which matches IsNeeded.
		/// </summary>
		public override bool Init()
		{
			if (!base.Init()) return false;
			
			clubRoomName = RoomManager.GetRoomNameOfType(RoomType.Club);
			if (clubRoomName == null) return false;
			
			if (PlayerProfile.level > 1) return false;
			
			return true;
		}

		public override void Start()
		{
			// Blocks room activation and locks the camera while the intro cut scene plays; the
			// "look to camera" step turns room activation back on.
			AddStep().DebugName("Dramatic Camera Movement")
				.ShowBlockRect(false)
				.Do(() =>
				{
					RoomManager.AllowRoomsActivation(false);
					Presenter.LockCamera(true);
					
					CutScenes.CutScenes.instance.introCutScene.Play();
				});

			AddStep().DebugName("spawn visitor")
				.ShowBlockRect(false)
				.Do(() =>
				{
					// Spawns the visitor at the tutorial spawn point and points its goto task at
					// the tutorial lobby marker; equipment editing stays off until the quest is
					// claimed.
					person = PersonManager.CreateVisitor(
						clubRoomName,
						Person.EntranceMode.ImmediateEntranceFast,
						"visitor_spawn_tutorial");
					
					EquipmentManager.canEditEquip = false;
					
					CharacterDestination destination =
						new CharacterDestination("visitor_lobby_tutorial");
					
					// Only changes a goto task the visitor already has; no task is added when it
					// has none.
					TaskGoto taskGoto = person.FindTask<TaskGoto>();
					if (taskGoto != null)
					{
						taskGoto.UpdateDestination(destination);
					}
				});
			AddStep().DebugName("initial move visitor")
				.ShowBlockRect(false)
				.Until(() => person.state == PersonState.Idle);

			AddStep().DebugName("freeze visitor and wait for cut scene")
				.ShowBlockRect(false)
				.Do(() =>
				{
					// The task can always be interrupted and its update always reports Running, so
					// the visitor stays put while the step waits for the cut scene object to go
					// inactive.
					var settings = new TaskDelegate.Settings
					{
						isInterruptable = task => true,
						onUpdate = (task, dt) => Task.UpdateResult.Running
					};
					person.AddTask(new TaskDelegate(settings));
				})
				.Until(() => CutScenes.CutScenes.instance.introCutScene.gameObject.activeSelf == false);
				
			AddStep().DebugName("look to camera")
				.ShowBlockRect(false)
				.Do(() =>
				{
					RoomManager.AllowRoomsActivation(true);
					
					// First call of GetTargetEquip after the visitor exists; it picks and caches
					// the target, and the visitor is turned toward it with no completion callback.
					var dst = new CharacterDestination(GetTargetEquip());
					
					StaticEvent<CharacterLookAtEvent.Delegate, 
					Person, 
					CharacterDestination, 
					Action>.Send(person, dst, null);
				});
				
			// Waits for the player to select this visitor; the second delegate of the Subscribe
			// pair removes the handler that the first one added.
			AddStep().DebugName("show welcome message")
				.ShowTutorialMessage(Loc.Get("visitorTutorialShowWelcomeMessage"), true)
				.ShowRect(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector2(100.0f, 250.0f), UnityEngine.Vector2.zero)
				.ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector3(0.0f, 70.0f, 0.0f))
				.MoveCamera(() => Presenter.GetWorldPositionProvider(GetTargetEquip()), true)
				.Subscribe(
					() => StaticEvent<SetSelectionEvent.Delegate, Person, 
						bool, bool>.Event += OnCharacterSelected,
					() => StaticEvent<SetSelectionEvent.Delegate, Person, 
						bool, bool>.Event -= OnCharacterSelected
					)
				.Until(characterSelected)
				.LockCameraForStep()
				.DoAtFinish(() => Analytics.TutorialStepEvent(TutorialStepId.Client1Selected));
			
			// Highlights the item from GetTargetEquip and ends only when OnEquipmentSelected sees
			// that same item selected.
			AddStep().DebugName("select equip")
				.ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(GetTargetEquip()))
				.ShowTutorialMessage(Loc.Get("visitorTutorialSelectEquip"), true)
				.ShowRect(() => Presenter.GetWorldPositionProvider(GetTargetEquip()), 
					new UnityEngine.Vector2(100.0f, 100.0f), 
					UnityEngine.Vector2.zero)
				.MoveCamera(() => Presenter.GetWorldPositionProvider(GetTargetEquip()), true)
				.LockCameraForStep()
				.Subscribe(
					() => StaticEvent<EquipmentSelectionEvent.Delegate, 
						Equipment, bool>.Event += OnEquipmentSelected,
					() => StaticEvent<EquipmentSelectionEvent.Delegate, 
						Equipment, bool>.Event -= OnEquipmentSelected
				)
				.Until(equipmentSelected)
				.DoAtFinish(() => Analytics.TutorialStepEvent(TutorialStepId.EquipmentSelected));

			// Points at the first exercise button and waits for this visitor to start an exercise;
			// the duration labels of all three exercise slots are blanked.
			AddStep().DebugName("select exercise")
				.ShowOverheadArrowAt(() => Presenter.gui.hud.exerciseSelectorPanel.exercise1.itemButton.transform, new UnityEngine.Vector3(0.0f, 100.0f, 0.0f))
				.ShowRect(() => Presenter.gui.hud.exerciseSelectorPanel.exercise1.itemButton.transform as UnityEngine.RectTransform, true)
				.ShowTutorialMessage(Loc.Get("visitorTutorialSelectExercise"), true)
				.Subscribe(
					() => StaticEvent<CharacterStartExerciseEvent.Delegate, 
						Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Event += OnCharacterStartExerciseEvent,
					() => StaticEvent<CharacterStartExerciseEvent.Delegate, 
						Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Event -= OnCharacterStartExerciseEvent
				)
				.Do(() =>
				{
					Presenter.gui.hud.exerciseSelectorPanel.exercise1.txtDuration = string.Empty;
					Presenter.gui.hud.exerciseSelectorPanel.exercise2.txtDuration = string.Empty;
					Presenter.gui.hud.exerciseSelectorPanel.exercise3.txtDuration = string.Empty;
				})
				.Until(exerciseStarted)
				.DoAtFinish(() => Analytics.TutorialStepEvent(TutorialStepId.StartExercise));

			// The ended-exercise handler is attached here but removed only by the next step's
			// cleanup, so an exercise that ends during either step sets skipForceComplete and
			// raises exerciseCompleted.
			AddStep().DebugName("select character")
				.ShowTutorialMessage(Loc.Get("visitorTutorialForceComplete"), true)
				.ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(person))
				.ShowRect(() => Presenter.GetWorldPositionProvider(person),
					new UnityEngine.Vector2(100.0f, 100.0f),
					new UnityEngine.Vector2(0.0f, -120.0f))
				.LockCameraForStep()
				.Subscribe(
					() =>
					{
						StaticEvent<SetSelectionEvent.Delegate, Person, 
							bool, bool>.Event += OnCharacterSelected;
						
						StaticEvent<CharacterEndedExerciseEvent.Delegate, 
							Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event += OnCharacterEndedExerciseEvent;
					},
					() =>
					{
						StaticEvent<SetSelectionEvent.Delegate, Person, 
							bool, bool>.Event -= OnCharacterSelected;
					}
				).Until(characterSelected);

			// Skipped when the exercise has already ended; otherwise it points at the skip panel
			// and waits for exerciseCompleted.
			AddStep().DebugName("force complete")
				.BreakAtStartIf(() => skipForceComplete)
				.ShowOverheadArrowAt(() => Presenter.gui.hud.skipPanel.transform,
					new UnityEngine.Vector3(110.0f, 80.0f, 0.0f),
					new UnityEngine.Vector3(0.0f, 0.0f, -90.0f))
				.ShowTutorialMessage(Loc.Get("visitorTutorialForceComplete"), true)
				.ShowRect(() => Presenter.gui.hud.skipPanel.transform as UnityEngine.RectTransform)
				.LockCameraForStep()
				.Subscribe(
					() =>
					{
					},
					() =>
					{
						StaticEvent<CharacterEndedExerciseEvent.Delegate, 
							Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event -= OnCharacterEndedExerciseEvent;
					}
				).Until(exerciseCompleted)
				.DoAtFinish(() => Analytics.TutorialStepEvent(TutorialStepId.FinishExercise));

			// Last step: waits for a quest claim request and then turns equipment editing back on,
			// which the spawn step had turned off.
			AddStep().DebugName("claim quest")
				.ShowTutorialMessage(Loc.Get("visitorTutorialClaimQuest"), true)
				.ShowRect(() => Presenter.GetWorldPositionProvider(person), 
					new UnityEngine.Vector2(100.0f, 250.0f), 
					UnityEngine.Vector2.zero)
				.MoveCamera(() => Presenter.GetWorldPositionProvider(person), true)
				.LockCameraForStep()
				.ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector3(0.0f, 70.0f, 0.0f))
				.Subscribe(
					() => StaticEvent<VisitorQuestClaimedRequest.Delegate, 
						Person>.Event += OnVisitorQuestClaimed,
					() => StaticEvent<VisitorQuestClaimedRequest.Delegate, 
						Person>.Event -= OnVisitorQuestClaimed
				)
				.Until(visitorQuestClaimed)
				.DoAtFinish(() => EquipmentManager.canEditEquip = true);
			
			// Called after every AddStep, so the whole chain is queued before the base class
			// starts it.
			base.Start();
		}
		
		/// <summary>
		/// Passes on only exercises started by this tutorial's visitor; exercises started by other
		/// people leave the step waiting.
		/// </summary>
		private void OnCharacterStartExerciseEvent(Person person, Equipment equipment, Exercise exercise, 
			ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
		{
			if (person == this.person)
			{
				exerciseStarted?.Invoke();
			}
		}
		
		private void OnVisitorQuestClaimed(Person person)
		{
			visitorQuestClaimed?.Invoke();
		}

		/// <summary>
		/// Sets the skip flag before raising exerciseCompleted, so a "force complete" step that has
		/// not yet started sees the flag at its start.
		/// </summary>
		private void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, 
			ExerciseInitiator initiator, ExerciseFlags flags)
		{
			skipForceComplete = true;
			exerciseCompleted?.Invoke();
		}

		/// <summary>
		/// Picks the target equipment once and caches its id. On the first call, if person is a
		/// PersonVisitor with a quest, it scans EquipmentManager.equipment in enumeration order,
		/// takes the first item whose estateType the quest accepts with count 1, and stores that
		/// item's id. Later calls look the id up and return null if the item has left the
		/// dictionary. If the person is not a visitor or nothing matches, it returns null and
		/// caches nothing, so the next call scans again.
		/// </summary>
		private Equipment GetTargetEquip()
		{
			Equipment equipment = null;
			if (cachedEquipmentId != EquipmentData.InvalidId)
			{
				EquipmentManager.equipment.TryGetValue(cachedEquipmentId, out equipment);
			}
			else
			{
				var visitor = person as PersonVisitor;
				equipment = visitor == null ? null :
					EquipmentManager.equipment
						.Where(equip => visitor.visitorQuest != null && 
						                visitor.visitorQuest.CanUseEquipment(equip.Value.estateType, 1))
						.Select(equip => equip.Value)
						.FirstOrDefault();

				if (equipment != null)
				{
					cachedEquipmentId = equipment.id;
				}
			}
			return equipment;
		}

		private void OnCharacterSelected(Person person, bool selected, bool focus)
		{
			if (person == this.person)
			{
				characterSelected?.Invoke();
			}
		}
		
		/// <summary>
		/// Compares with GetTargetEquip, which may pick and cache the target itself if no earlier
		/// step did.
		/// </summary>
		private void OnEquipmentSelected(Equipment equipment, bool selected)
		{
			if (equipment == GetTargetEquip())
			{
				equipmentSelected?.Invoke();
			}
		}
		
		/// <summary>
		/// Dispatches UnblockSaves before the base completion; this sequence reports
		/// NeedBlockGameSave as true and TryToSaveAfterCompletion as false.
		/// </summary>
		protected override void CompleteSequence()
		{
			UnblockSaves.Dispatch();
			base.CompleteSequence();
		}
	}
}
