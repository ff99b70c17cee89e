/*
 * Runs the sport club lane-quest tutorial as a chain of steps. The player is shown the quest
 * board, gets one Sport_01 resource, waits for a sportsman to arrive, selects the equipment whose
 * estate type id is CyclerEstateId and starts its first exercise, which is shortened to 30
 * seconds. The player then skips to the end, returns to the board, and four new sportsmen are
 * created before a save. Start builds every step through the fluent AddStep chain, and most steps
 * end when one of the private UnityEvent fields fires. Private handlers fire those fields when a
 * static game event matches, and each handler is subscribed only while its step is active. Init
 * has to succeed first because it sets sportClubRoomName, which IsNeeded reads.
 */
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Utils;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceLaneQuests : TutorSequenceBase
	{
		/// <summary>
		/// Estate type id matched against each equipment's estateType.id, both to find the
		/// equipment the tutorial points at and to recognise selection and exercise events on it.
		/// </summary>
		private const int CyclerEstateId = 185;

		[Inject] public IRoomManager RoomManager { get; set; }
		[Inject] public IPersonManager PersonManager { get; set; }
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public SportLaneQuestLogic SportLaneQuestLogic { get; set; }
		[Inject] public LogicSportsmen LogicSportsmen { get; set; }
		[Inject] public SaveRequested SaveRequested { get; set; }

		/// <summary>
		/// Completion triggers for steps: handlers below invoke these, and Until waits on them.
		/// Button.ButtonClickedEvent is itself a UnityEvent.
		/// </summary>
		private readonly UnityEvent onBuyTarget = new Button.ButtonClickedEvent();
		private readonly UnityEvent onTrainPressed = new Button.ButtonClickedEvent();
		private readonly UnityEvent onTrainFinished = new Button.ButtonClickedEvent();
		private readonly UnityEvent charEntered = new UnityEvent();
		private readonly UnityEvent charSelectedEvent = new UnityEvent();
		private readonly UnityEvent exerciseStarted = new UnityEvent();
		private readonly UnityEvent equipmentSelected = new UnityEvent();

		/// <summary>
		/// Cache filled lazily by targetSportsman.
		/// </summary>
		private PersonSportsman simpleSportsman;
		/// <summary>
		/// Set in Init; IsNeeded depends on it being assigned.
		/// </summary>
		private string sportClubRoomName;

		public override string ID => "TutorSequenceLaneQuests";
		/// <summary>
		/// Runs only at expand stage exactly 1. Init has already rejected stages above 1, so a
		/// stage of 0 passes Init but is not needed.
		/// </summary>
		public override bool IsNeeded => RoomManager.GetRoomExpandStage(sportClubRoomName) == 1;
		public override bool NeedBlockGameSave => true;
		public override bool NeedBlockHUD => true;

		private PersonSportsman targetSportsman
		{
			get
			{
				// Looks the sportsman up on first access. If the lookup returns null, the
				// assignment stores null and the next access queries again.
				return simpleSportsman ?? (simpleSportsman = LogicSportsmen.GetSportsman(SportsmanType.Sportsman_0, RoomManager.GetRoomNameOfType(RoomType.SportClub)));
			}
		}

		public override bool Init()
		{
			// The base initialisation must pass before any room checks.
			if (!base.Init())
			{
				return false;
			}

			sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);

			// Without a sport club room there is nothing to teach, so initialisation fails.
			if (sportClubRoomName == null)
			{
				return false;
			}

			// Example: stage 2 returns false here; stage 1 continues to true.
			if (RoomManager.GetRoomExpandStage(sportClubRoomName) > 1)
			{
				return false;
			}

			return true;
		}

		public override void Start()
		{
			// Looked up once by name, and every step lambda below captures it, so an active object
			// named "QuestBoard" must exist when Start runs.
			GameObject laneQuestBoard = GameObject.Find("QuestBoard");

			AddStep()
				.DebugName("Show board")
				.MoveCamera(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), true)
				.RotateCamera(() => 25, true)
				.ZoomCamera(() => 0.8f, false)
				.ShowRect(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector2(325, 310), new Vector2(0, -180), true)
				.ShowTutorialMessage(Loc.Get("sportClubTutorialShowBoard"), false)
				.ShowOverheadArrowAt(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector3(-50f, 50f, 0f), new Vector3(0f, 0f, -90f))
				.Do(() =>
				{
					// The tutor quest is started before the planks are refreshed so the board
					// reflects it. Character selection is turned off so clicks on people don't
					// pull focus during the guided steps.
					SportLaneQuestLogic.StartTutorQuest();
					Presenter.gameObject.GetComponent<SportLaneQuestPresenter>().UpdateBoardPlanks();
					PersonManager.SetCharactersSelectionMode(false);
				})
				.Until(Presenter.gui.sportLaneQuest.onOpen);

			AddStep()
				.DebugName("Wait for close")
				.ShowRect(() => Presenter.gui.sportLaneQuest.genericView.GetComponent<RectTransform>("btnClose"), false)
				.Do(() =>
				{
					// The claim button is disabled only for this step; DoAtFinish turns it back on
					// when the window hides.
					Presenter.gui.sportLaneQuest.genericView.GetComponent<Button>("claimButton").interactable = false;
				})
				.ShowTutorialMessage(Loc.Get("sportClubTutorialWaitForClose"), true)
				.ShowOverheadArrowAt(() => Presenter.gui.sportLaneQuest.genericView.GetTransform("btnClose"), new Vector3(-100f, -35f, 0f), new Vector3(0f, 0f, 90f))
				.Until(Presenter.gui.sportLaneQuest.OnHideHandler)
				.DoAtFinish(() =>
				{
					Presenter.gui.sportLaneQuest.genericView.GetComponent<Button>("claimButton").interactable = true;
				});

			AddStep()
				.DebugName("Add bottle")
				.Do(() => PlayerProfile.storage.AddResource(ResourceType.Sport_01, 1, true, new MoneyInfo("Tutorial", ResourceType.Sport_01.ToString())));

			AddStep()
				.DebugName("Wait for char")
				.LockCameraForStep()
				.ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(targetSportsman))
				.ShowRect(() => Presenter.GetWorldPositionProvider(targetSportsman))
				.Do(() =>
				{
					// Assigned here so these settings are already on the sportsman before the
					// later "Select skip" step.
					targetSportsman.SkipSettings = FreeSkipSettings.Instance;
				})
				.Until(charEntered)
				.BreakAtStartIf(() => targetSportsman.state == PersonState.Idle)
				.Subscribe(() => {
					// Subscribed only for this step's lifetime; the second lambda removes the
					// handler when the step ends.
					StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent;
				},
				() => {
					StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent;
				});

			AddStep()
				.DebugName("Select equip")
				.ShowRect(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)), new Vector2(100, 130), new Vector2(-50, -40))
				.ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)), new Vector3(0, 10f, 0f))
				.ShowTutorialMessage(Loc.Get("sportClubTutorialSelectEquip"), true)
				.MoveCamera(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)))
				.Subscribe(() => {
					StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += EquipmentSelectTrigger;
				},
				() => {
					StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= EquipmentSelectTrigger;
				})
				.Until(equipmentSelected);

			AddStep()
				.DebugName("Open exercises view")
				.Do(Presenter.gui.sportsmanTrainingView.Show);

			AddStep()
				.DebugName("Select exercise (start exercise)")
				.ShowRect(() => Presenter.gui.sportsmanTrainingView.exerciceViews.First().transform as RectTransform, true)
				.ShowTutorialMessage(Loc.Get("sportClubTutorialSelectExerciseOpenShop"), false)
				.ShowOverheadArrowAt(() => Presenter.gui.sportsmanTrainingView.exerciceViews.First().trainButton, new Vector3(0f, 100f, 0f))
				.Subscribe(() => {
					Presenter.gui.sportsmanTrainingView.onExerciseSelected += OnExerciseSelected;
				},
				() => {
					Presenter.gui.sportsmanTrainingView.onExerciseSelected -= OnExerciseSelected;
				})
				.Until(onTrainPressed);

			AddStep()
				.DebugName("Select equip until exercise not started")
				.MoveCamera(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)))
				.ShowRect(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)), new Vector2(100, 130), new Vector2(0, -40))
				.ShowTutorialMessage(Loc.Get("sportClubTutorialMarathonCyclerTraining"), true)
				.Subscribe(() => {
					// While subscribed, a start on the matching equipment completes the step and
					// shortens the target's exercise.
					StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event += EquipmentStartExerciseTrigger;
				},
				() => {
					StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event -= EquipmentStartExerciseTrigger;
				})
				.Do(() =>
				{
					// Selection mode is turned back on here, having been off since the first board
					// step.
					PersonManager.SetCharactersSelectionMode(true);
				})
				.Until(exerciseStarted);

			AddStep()
				.DebugName("Select training person")
				.MoveCamera(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)), true)
				.ShowRect(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)), new Vector2(100, 130), new Vector2(-50, -40))
				.ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)))
				.ShowTutorialMessage(Loc.Get("sportClubTutorialSkipMassage"), true)
				.Subscribe(() => {
					// Two handlers are live at once: an exercise ending fires onTrainFinished, and
					// reselecting the equipment fires equipmentSelected, and the step waits on
					// both events.
					StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event += OnCharacterEndedExerciseEvent;
					StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += EquipmentSelectTrigger;
				},
				() => {
					StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event -= OnCharacterEndedExerciseEvent;
					StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= EquipmentSelectTrigger;
				})
				.Until(onTrainFinished)
				.Until(equipmentSelected);

			AddStep()
				.DebugName("Select skip")
				.BreakAtStartIf(() => targetSportsman.state != PersonState.Workout)
				.MoveCamera(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(CyclerEstateId)), true)
				.ShowRect(() => Presenter.gui.hud.skipPanel.transform as RectTransform)
				.ShowTutorialMessage(Loc.Get("sportClubTutorialBoostForFree"), true)
				.ShowOverheadArrowAt(() => Presenter.gui.hud.skipPanel.transform, new Vector3(110f, 80f, 0f), new Vector3(0f, 0f, -90f))
				.Subscribe(() => {
					// The handler checks only that the person is a PersonSportsman, so any
					// sportsman finishing completes the step.
					StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event += OnCharacterEndedExerciseEvent;
				},
				() => {
					StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event -= OnCharacterEndedExerciseEvent;
				})
				.Until(onTrainFinished);

			AddStep()
				.DebugName("Show board")
				.ShowTutorialMessage(Loc.Get("sportClubTutorialEarnReward"), false)
				.RotateCamera(() => 25, true)
				.ShowRect(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector2(325, 350), new Vector2(0, -180), true)
				.MoveCamera(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), true)
				.ShowOverheadArrowAt(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector3(-50f, 50f, 0f), new Vector3(0f, 0f, -90f))
				.Do(() =>
				{
					// Selection mode is disabled again and the planks refreshed so the board
					// reflects the progress made.
					PersonManager.SetCharactersSelectionMode(false);
					Presenter.gameObject.GetComponent<SportLaneQuestPresenter>().UpdateBoardPlanks();
				})
				.Until(Presenter.gui.sportLaneQuest.onOpen);

			AddStep()
				.DebugName("Wait for windows will be closed")
				.Until(Presenter.gui.sportLaneQuest.OnHideHandler);

			AddStep()
				.DebugName("Some cookies on finish (+4 sportsman)")
				.Do(() =>
				{
					// Creates four Sportsman_0 persons. Each gender is an independent draw:
					// Random.value below 0.5 gives Female, otherwise Male.
					for (int i = 0; i < 4; i++)
					{
						LogicSportsmen.CreateSportsman(SportsmanType.Sportsman_0, UnityEngine.Random.value < 0.5f ? PersonAppearance.Gender.Female : PersonAppearance.Gender.Male, new MoneyInfo(string.Empty, string.Empty));
					}

					// Saving and the HUD are blocked during the tutorial (NeedBlockGameSave and
					// NeedBlockHUD), so the final step saves immediately, restores the HUD and
					// re-enables character selection.
					SaveRequested.Dispatch(SaveType.OnThisFrame);
					Presenter.SetHudState(true);
					PersonManager.SetCharactersSelectionMode(true);
				});

			// Called after all steps are added, once the sequence is fully built.
			base.Start();
		}

		private void EquipmentSelectTrigger(Equipment equipment, bool selected)
		{
			// Fires only when matching equipment is being selected; a deselect (selected false) is
			// ignored.
			if (equipment.estateType.id == CyclerEstateId && selected == true)
			{
				equipmentSelected.Invoke();
			}
		}

		private Equipment GetFreeEquipByEstateId(int estateId)
		{
			// Returns the first entry whose estate type id matches, regardless of whether it is in
			// use, or null if none match. Step lambdas call this each time they evaluate, so they
			// follow the current equipment set.
			return EquipmentManager.equipment
				.Where(equip => equip.Value.estateType.id == estateId)
				.Select(equip => equip.Value).FirstOrDefault();
		}

		private void OnCharacterEnteredRoomEvent(Person person)
		{
			// Compares by id rather than by reference, and does nothing while the target sportsman
			// can't be resolved.
			if (targetSportsman != null && person.id == targetSportsman.id)
			{
				charEntered.Invoke();
			}
		}

		private void CharacterSelectTrigger(Person person, bool selected)
		{
			if (person == targetSportsman)
			{
				charSelectedEvent.Invoke();
			}
		}

		private void EquipmentStartExerciseTrigger(Equipment equipment, int exerciseAnimation, float speed)
		{
			if (equipment.estateType.id == CyclerEstateId)
			{
				// The step trigger fires first, then the target's TaskExercise duration is set to
				// 30 seconds. If no such task is found, only an error is logged, and the step has
				// already completed.
				exerciseStarted.Invoke();
				var exercise = targetSportsman.FindTask<TaskExercise>();
				if (exercise != null)
				{
					exercise.UpdateDuration(new System.TimeSpan(0, 0, 30));
				}
				else
				{
					Debug.LogError("Очень грустно....");
				}
			}
		}
		
		private void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			// Filters only by type, not by the tutorial's target sportsman.
			if(person is PersonSportsman)
			{
				onTrainFinished.Invoke();
			}
		}

		private void OnExerciseSelected(int exerciseIndex)
		{
			// Only the first exercise in the list advances the step.
			if (exerciseIndex == 0)
			{
				onTrainPressed.Invoke();
			}
		}

		private void OnShopItemBuy(View.UI.Base.UIBaseViewListItem item)
		{
			if (item.idx == 0)
			{
				onBuyTarget.Invoke();
			}
		}
	}
}
