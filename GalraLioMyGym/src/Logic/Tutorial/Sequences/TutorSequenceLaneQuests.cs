/*
 * Runs the tutorial for sport club lane quests as a chain of steps that Start builds and then
 * hands to the base sequence. The player opens the quest board and closes it, receives a bottle of
 * water, and waits for the target sportsman to enter. Next the player selects the equipment with
 * estate id 185, picks the first exercise, and sees the workout through with a skip offered. The
 * player then reopens the board and gets four more sportsmen and a save. Private UnityEvents act
 * as step completion signals, fired by filtering handlers that are subscribed only while their
 * step runs.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GalraLio.Debug;
using static GalraLio.MyGym.Logic.Storables.Storable;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    public class TutorSequenceLaneQuests : TutorSequenceBase
    {
        public override string ID
        {
            get { return "TutorSequenceLaneQuests"; }
        }

        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public SportLaneQuestLogic SportLaneQuestLogic { get; set; }

        [Inject] public LogicSportsmen LogicSportsmen { get; set; }
        [Inject] public Storables.IStorage Storage { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }

        public override bool IsNeeded
        {
            // Needed only while the sport club's ExpandLevel is 1, just unlocked; Init refuses to
            // run above 1.
            get { return RoomManager.Get<SportClubRoom>().ExpandLevel == 1; }
        }

        /// <summary>
        /// Saving stays blocked while the sequence runs; the last step dispatches its own save.
        /// </summary>
        public override bool NeedBlockGameSave
        {
            get { return true; }
        }

        /// <summary>
        /// The last step turns the HUD back on through Presenter.SetHudState(true).
        /// </summary>
        public override bool NeedBlockHUD
        {
            get { return true; }
        }


        private readonly UnityEvent onBuyTarget = new Button.ButtonClickedEvent();
        private string sportClubRoomName;
        /// <summary>
        /// Looked up lazily on first use and cached in simpleSportsman. A null result is not
        /// cached, so the lookup repeats on each access until it succeeds.
        /// </summary>
        PersonSportsman targetSportsman => simpleSportsman ?? (simpleSportsman = LogicSportsmen.GetSportsman(SportsmanType.Sportsman_0, RoomType.SportClub));
        private readonly UnityEvent onTrainPressed = new Button.ButtonClickedEvent();
        private readonly UnityEvent onTrainFinished = new Button.ButtonClickedEvent();
        private readonly UnityEvent charEntered = new UnityEvent();
        private readonly UnityEvent charSelectedEvent = new UnityEvent();
        private readonly UnityEvent exerciseStarted = new UnityEvent();
        private readonly UnityEvent equipmentSelected = new UnityEvent();

        private PersonSportsman simpleSportsman;

        /// <summary>
        /// Fails when the base refuses, when no room of type SportClub has a name, or when the club
        /// is beyond its first expansion level.
        /// </summary>
        public override bool Init()
        {
            if(!base.Init())
                return false;

            sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
            if(sportClubRoomName == null)
                return false;

            if(RoomManager.Get<SportClubRoom>().ExpandLevel > 1)
                return false;

            return true;
        }

        /// <summary>
        /// Steps are added in the order they run, and base.Start is called only after every step
        /// has been added.
        /// </summary>
        public override void Start()
        {
            // The board object and its Anchor child are found by name; the anchor position is the
            // camera target of the first step.
            var laneQuestBoard = GameObject.Find("QuestBoard");
            var pos = laneQuestBoard.FindChild("Anchor").transform.position;
            Log($"lane quests pos: {pos}");

            // The Do action starts the tutor quest, refreshes the board planks and turns character
            // selection off; the step ends when the lane quest window raises onOpen.
            AddStep().DebugName("Show board")
                .AnimateCamera(pos, 25f, 0.8f)
                .LockCameraForStep()
                .ShowRect(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector2(325, 310), new Vector2(0, -180), true)
                .ShowTutorialMessage(Loc.Get("sportClubTutorialShowBoard"), false)
                .ShowOverheadArrowAt(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector3(-50, 50, 0), new Vector3(0, 0, -90))
                .Do(() => {
                    SportLaneQuestLogic.StartTutorQuest();
                    Presenter.GetComponent<SportLaneQuestPresenter>().UpdateBoardPlanks();
                    PersonManager.SetCharactersSelectionMode(false);
                })
                .Until(Presenter.gui.sportLaneQuest.onOpen);

            // The claim button is disabled so the only way on is closing the window; DoAtFinish
            // re-enables it once the window hides.
            AddStep().DebugName("Wait for close")
                .ShowRect(() => Presenter.gui.sportLaneQuest.genericView.GetComponent<RectTransform>("btnClose"), false)
                .Do(()=> { Presenter.gui.sportLaneQuest.genericView.GetComponent<Button>("claimButton").interactable = false; })
                .ShowTutorialMessage(Loc.Get("sportClubTutorialWaitForClose"), true)
                .ShowOverheadArrowAt(() => Presenter.gui.sportLaneQuest.genericView.GetTransform("btnClose"), new Vector3(-100, -35, 0), new Vector3(0, 0, 90))
                .Until(Presenter.gui.sportLaneQuest.OnHideHandler)
                .DoAtFinish(()=> { Presenter.gui.sportLaneQuest.genericView.GetComponent<Button>("claimButton").interactable = true; });

            // Grants one BottleOfWater with a tutorial spending record; this step has no Until
            // condition.
            AddStep().DebugName("Add bottle")
                .Do(() =>
                {
                    var storableType = OfType<BottleOfWater>();
                    Storage.AddResource(storableType, 1, true, new SpendingInfo("Tutorial", storableType.Id));
                });

            // Breaks at once if the target sportsman is already Idle when the step starts;
            // otherwise it waits for that sportsman to enter the room. It also assigns
            // FreeSkipSettings.Instance to the sportsman ahead of the skip step.
            AddStep().DebugName("Wait for char")
                .LockCameraForStep()
                .ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(targetSportsman))
                .ShowRect(() => Presenter.GetWorldPositionProvider(targetSportsman), new Vector2(), new Vector2(), false)
                .Do(()=>targetSportsman.SkipSettings = FreeSkipSettings.Instance)
                .Until(charEntered)
                .BreakAtStartIf(()=> targetSportsman.state == PersonState.Idle)
                .Subscribe(()=>CharacterEnteredRoomEvent.Event += OnCharacterEnteredRoomEvent,
                    ()=> CharacterEnteredRoomEvent.Event -= OnCharacterEnteredRoomEvent);

            // Estate id 185 picks the equipment that every later step targets; the step ends only
            // when that equipment is selected.
            AddStep().DebugName("Select equip")
                .ShowRect(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)), new Vector2(100, 130), new Vector2(-50, -40), false)
                .ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)), new Vector3(0, 10, 0))
                .ShowTutorialMessage(Loc.Get("sportClubTutorialSelectEquip"), true)
                .MoveCamera(()=>Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)))
                .Subscribe(()=> EquipmentSelectionEvent.Event += EquipmentSelectTrigger, ()=> EquipmentSelectionEvent.Event -= EquipmentSelectTrigger)
                .Until(equipmentSelected);

          
            // Opens the training view directly; the next step highlights its first exercise entry.
            AddStep().DebugName("Open exercises view")
                .Do(Presenter.gui.sportsmanTrainingView.Show);

            // Only choosing exercise index 0 fires onTrainPressed, so picking another exercise
            // leaves the step waiting.
            AddStep().DebugName("Select exercise (start exercise)")
                .ShowRect(() => (RectTransform)Presenter.gui.sportsmanTrainingView.exerciceViews[0].transform, true)
                .ShowTutorialMessage(Loc.Get("sportClubTutorialSelectExerciseOpenShop"), false)
                .ShowOverheadArrowAt(() => Presenter.gui.sportsmanTrainingView.exerciceViews[0].trainButton.transform, new Vector3(0, 100, 0))
                .Subscribe(()=> { Presenter.gui.sportsmanTrainingView.onExerciseSelected += OnExerciseSelected; }, ()=> { Presenter.gui.sportsmanTrainingView.onExerciseSelected -= OnExerciseSelected; })
                .Until(onTrainPressed);

            // Character selection is turned back on so the sportsman can be sent to the equipment.
            // The step ends when an exercise starts on estate 185, and that handler also cuts the
            // exercise to 30 seconds.
            AddStep().DebugName("Select equip until exercise not started")
                .MoveCamera(()=>Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)))
                .ShowRect(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)), new Vector2(100, 130), new Vector2(0, -40), false)
                .ShowTutorialMessage(Loc.Get("sportClubTutorialMarathonCyclerTraining"), true)
                .Subscribe(()=> EquipmentStartExerciseEvent.Event += EquipmentStartExerciseTrigger, ()=>EquipmentStartExerciseEvent.Event -= EquipmentStartExerciseTrigger)
                .Do(()=>PersonManager.SetCharactersSelectionMode(true))
                .Until(exerciseStarted);

            // Listens both for a sportsman ending an exercise and for estate 185 being selected;
            // both handlers are removed together when the step ends.
            AddStep().DebugName("Select training person")
                .MoveCamera(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)))
                .ShowRect(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)), new Vector2(100, 130), new Vector2(-50, -40), false)
                .ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)))
                .ShowTutorialMessage(Loc.Get("sportClubTutorialSkipMassage"), true)
                .Subscribe(()=> { CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent; EquipmentSelectionEvent.Event += EquipmentSelectTrigger; }
                    ,()=> {CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;EquipmentSelectionEvent.Event -= EquipmentSelectTrigger; })
                .Until(onTrainFinished)
                .Until(equipmentSelected);

            // Skipped when the target sportsman is no longer in Workout at the start, for example
            // when the 30-second exercise already ended during the previous step. Otherwise it
            // points at the HUD skip panel and waits for an exercise to end.
            AddStep().DebugName("Select skip")
                .BreakAtStartIf(()=>targetSportsman.state != PersonState.Workout)
                .MoveCamera(() => Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(185)))
                .ShowRect(()=> (RectTransform)Presenter.gui.hud.skipPanel.transform, false)
                .ShowTutorialMessage(Loc.Get("sportClubTutorialBoostForFree"), true)
                .ShowOverheadArrowAt(()=>Presenter.gui.hud.skipPanel.transform, new Vector3(110, 80, 0), new Vector3(0,0,-90))
                .Subscribe(()=> CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent
                , ()=>CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent)
                .Until(onTrainFinished);

            // Second board visit: selection is turned off again and the planks refreshed before
            // the player opens the board to collect the reward.
            AddStep().DebugName("Show board")
                .ShowTutorialMessage(Loc.Get("sportClubTutorialEarnReward"), false)
                .ShowRect(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector2(325, 350), new Vector2(0, -180), true)
                .MoveCamera(() => laneQuestBoard.GetComponent<IWorldPositionProvider>())
                .ShowOverheadArrowAt(() => laneQuestBoard.GetComponent<IWorldPositionProvider>(), new Vector3(-50, 50, 0), new Vector3(0, 0, -90))
                .Do(() => {
                    PersonManager.SetCharactersSelectionMode(false);
                    Presenter.GetComponent<SportLaneQuestPresenter>().UpdateBoardPlanks();
                })
                .Until(Presenter.gui.sportLaneQuest.onOpen);

            // Waits for the lane quest window to hide before handing out the final reward.
            AddStep().DebugName("Wait for windows will be closed")
                .Until(Presenter.gui.sportLaneQuest.OnHideHandler);

            // Creates four Sportsman_0. Each gets a random gender: Random.value below 0.5 gives
            // Male, otherwise Female. The step then saves on this frame, because saving was
            // blocked during the sequence, and restores the HUD and character selection.
            AddStep().DebugName("Some cookies on finish (+4 sportsman)")
                .Do(() => {
                    for (int i = 0; i < 4; i++)
                        LogicSportsmen.CreateSportsman(SportsmanType.Sportsman_0, UnityEngine.Random.value < 0.5f ? PersonAppearance.Gender.Male : PersonAppearance.Gender.Female, new SpendingInfo("", ""));
                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    Presenter.SetHudState(true);
                    PersonManager.SetCharactersSelectionMode(true);
                });

            base.Start();
        }

        /// <summary>
        /// Only selecting, not deselecting, equipment with estate type id 185 completes the wait.
        /// </summary>
        private void EquipmentSelectTrigger(Equipment equipment, bool selected)
        {
            if(equipment.estateType.id == 185 && selected)
                equipmentSelected.Invoke();
        }

        /// <summary>
        /// Compares by id rather than by reference, and does nothing while the target sportsman
        /// cannot be resolved.
        /// </summary>
        private void OnCharacterEnteredRoomEvent(Person person)
        {
            if (targetSportsman != null && person.id == targetSportsman.id)
            {
                charEntered.Invoke();
            }
        }

        /// <summary>
        /// Fires exerciseStarted first. It then finds the target sportsman's TaskExercise and sets
        /// its duration to 30 seconds, logging an error when no such task exists.
        /// </summary>
        private void EquipmentStartExerciseTrigger(Equipment equipment, int exerciseAnimation, float speed)
        {
            if (equipment.estateType.id == 185)
            {
                exerciseStarted.Invoke();
                var task = targetSportsman.FindTask<TaskExercise>(true);
                    
                if (task != null)
                { 
                    task.UpdateDuration(new TimeSpan(0, 0, 30));    
                }else LogError("Очень грустно....");
            }
        }

        /// <summary>
        /// Makes no occupancy check: returns the first equipment with that estate id in the
        /// dictionary's enumeration order, or null when none exists.
        /// </summary>
        private Equipment GetFreeEquipByEstateId(int estateId)
            => EquipmentManager.Equipments.Where(equip => equip.Value.estateType.id == estateId).Select(equip => equip.Value)
                .FirstOrDefault();

        private void CharacterSelectTrigger(Person person, bool selected)
        {
            if (person == targetSportsman)
                charSelectedEvent.Invoke();
        }

        /// <summary>
        /// Any PersonSportsman ending any exercise counts, not only the target sportsman.
        /// </summary>
        private void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if(person is PersonSportsman)
                onTrainFinished.Invoke();
        }

        private void OnExerciseSelected(int exerciseIndex)
        {
            if(exerciseIndex == 0)
            {
                onTrainPressed.Invoke();
            }
        }

        private void OnShopItemBuy(UIBaseViewListItem item)
        {
            if (item.idx == 0)
            {
                onBuyTarget.Invoke();
            }
        }
    }
}
