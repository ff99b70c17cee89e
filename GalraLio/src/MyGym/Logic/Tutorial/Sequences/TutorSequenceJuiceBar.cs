/*
 * Runs a scripted juice bar tutorial as a chain of steps built in Start and then run by the base
 * sequence. Each step does its setup, shows a message, arrow or highlight rect, subscribes to a
 * game event, and waits until one of the private UnityEvent fields is invoked. The event handlers
 * near the end filter incoming game events, mostly by the spawned juicer, and forward them to
 * those UnityEvents to move the tutorial forward. Init resolves the juice bar room and registers
 * for room unlocks, which can later restart needed sequences; OnDestroy removes that registration.
 * Fields hold the juicer, fruit tree actor and make-juice step because later steps and handlers
 * read them.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI;
using System;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    public class TutorSequenceJuiceBar : TutorSequenceBase
    {
        [Inject]
        public IRewarder Rewarder { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        /// <summary>
        /// Kept so the drag callbacks and the step's DoAtFinish can show or hide the arrow that
        /// belongs to this step.
        /// </summary>
        TutorStepLogic makeJuiceStep;

        /// <summary>
        /// Null until the "Spawn &amp; wait for client" step creates it, which is why the consume
        /// handlers check for null before comparing ids.
        /// </summary>
        PersonJuicer person;
        /// <summary>
        /// Taken from fruit tree index 0 in the "Open Juice Bar" step; the tree steps skip
        /// themselves when it is null.
        /// </summary>
        IFruitTreeActor fruitTreeActor;

        /// <summary>
        /// Assigned in Init, where only a null result is checked, to reject setups that have no
        /// juice bar room.
        /// </summary>
        string juiceBarRoomName;

        #region Overridden members of TutorSequenceBase
        public override string ID { get { return "TutorSequenceJuiceBar"; } }

        public override bool IsNeeded
        {
            get
            {
                return LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse;
            }
        }

        public override bool NeedBlockGameSave
        {
            get
            {
                return true;
            }
        }

        public override bool NeedBlockHUD
        {
            get
            {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Returns false, leaving the sequence inactive, when base setup fails, no juice bar room
        /// exists, or the juice bar feature check already reports CanUse. Only on success does it
        /// subscribe to room unlocks.
        /// </summary>
        public override bool Init()
        {
            if (!base.Init())
                return false;

            juiceBarRoomName = RoomManager.GetRoomNameOfType(RoomType.JuiceBar);
            if (juiceBarRoomName == null)
                return false;

            if (LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse)
                return false;

            // Removed again in OnDestroy, so the handler lives exactly as long as this sequence
            // object.
            RoomManager.OnRoomUnlockComplete += OnRoomUnlock;

            return true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            RoomManager.OnRoomUnlockComplete -= OnRoomUnlock;
        }

        /// <summary>
        /// These UnityEvents act only as step-completion signals for Until. cameraMovementComplete
        /// is shared by every camera step and is invoked from their camera OnComplete callbacks.
        /// </summary>
        readonly UnityEngine.Events.UnityEvent juiceMakeStart = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent juiceMakeSkip = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent characterSeats = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent characterSelected = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent juiceConsumeStarted = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent juiceConsumeEnded = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent appleCollected = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent rewardCollected = new UnityEngine.Events.UnityEvent();
        readonly UnityEngine.Events.UnityEvent cameraMovementComplete = new UnityEngine.Events.UnityEvent();
        public override void Start()
        {
            // Locks the camera until CompleteSequence unlocks it, then animates to the juice bar's
            // home focus at zoom 0.8. The OnComplete callback invokes cameraMovementComplete
            // whatever its result is.
            AddStep().DebugName("Move Camera")
                .ShowBlockRect(false)
                .Do(() => Presenter.LockCamera(true))
                .Do(() => View.CameraHelpers.CameraController.instance.Animate(new View.CameraHelpers.CameraMovement { Position = Presenter.GetRoomView(RoomType.JuiceBar).HomeFocusPosition, Rotation = 0, Zoom = 0.8f, OnComplete = (bool result) => cameraMovementComplete.Invoke() }, true))
                .Until(cameraMovementComplete)
                ;

            AddStep().DebugName("Open Juice Bar")
                .ShowBlockRect(false)
                .Do(() =>
                {
                    // Grants 4 Fruit_01 for the analytics source "JuiceBarTutorial", with empty
                    // explosion and particle positions.
                    Rewarder.GiveReward(new RewardOptions()
                    {
                        Reward = new Rewards.Types.ResourcesReward(Storables.Storable.AsStorableType("Fruit_01"), 4, new MyGym.Core.Analytics.SpendingInfo("Fruit_01", "JuiceBarTutorial"), true),
                        Explosion = OptionalPosition.Empty,
                        Particles = OptionalPosition.Empty
                    });

                    fruitTreeActor = Presenter.GetFruitTreeActor(0);
                    // Room activation stays off for the whole tutorial; only CompleteSequence
                    // turns it back on.
                    RoomManager.AllowRoomsActivation(false);

                    LogicJuiceBar.ShowMakeJuiceUI();
                })
                .Until(() => Presenter.gui.makeJuice.isVisible);

            // The returned step is stored before its Do runs, so ShowMakeJuiceArrow and HideArrow
            // can target it.
            makeJuiceStep = AddStep().DebugName("make juice message")
                .ShowTutorialMessage(Data.Loc.Get("makeAppleJuiceMessage"))
                .Subscribe(() => LogicJuiceBar.onJuiceAddInOrder += OnJuiceInOrder, () => LogicJuiceBar.onJuiceAddInOrder -= OnJuiceInOrder)
                .Do(() =>
                {
                    // The window can't be closed and its close button is hidden, which keeps the
                    // player in the juice UI. The skip step's DoAtFinish undoes both.
                    Presenter.gui.windows.PreventWindowClose(true);

                    ShowMakeJuiceArrow();

                    // Drag handler 0 belongs to the first recipe. Its callbacks swap the arrow for
                    // a text hint during a drag, and DoAtFinish removes both callbacks.
                    Presenter.gui.makeJuice.GetDragHandler(0).OnDragBeginCallback += OnJuiceDragBegin;
                    Presenter.gui.makeJuice.GetDragHandler(0).OnDragEndCallback += OnJuiceDragEnd;

                    Presenter.gui.makeJuice.genericView.SetActive("btnClose", false);
                })
                .Until(juiceMakeStart)
                .DoAtFinish(() =>
                {
                    Presenter.gui.makeJuice.GetDragHandler(0).OnDragBeginCallback -= OnJuiceDragBegin;
                    Presenter.gui.makeJuice.GetDragHandler(0).OnDragEndCallback -= OnJuiceDragEnd;

                    Presenter.HideArrow(makeJuiceStep);
                });

            // Waits for onJuiceOrderClaim, which is relayed to juiceMakeSkip, while pointing at
            // btnSkip of the first order view.
            AddStep().DebugName("skip juice")
                .ShowTutorialMessage(Data.Loc.Get("let'sSkipMessage"))
                .ShowOverheadArrowAt(() => Presenter.gui.makeJuice.orderViews[0].genericView.GetTransform("btnSkip"))
                .ShowRect(() => Presenter.gui.makeJuice.orderViews[0].genericView.GetComponent<UnityEngine.RectTransform>("btnSkip"))
                .Subscribe(() => LogicJuiceBar.onJuiceOrderClaim += OnJuiceOrderskip, () => LogicJuiceBar.onJuiceOrderClaim -= OnJuiceOrderskip)
                .Until(juiceMakeSkip)
                .DoAtFinish(() =>
                {
                    Presenter.gui.makeJuice.genericView.SetActive("btnClose", true);
                    Presenter.gui.windows.PreventWindowClose(false);
                });

            // The arrow sits at offset (-100, -45) and is rotated 90 degrees about Z beside
            // btnClose. The step ends when the make-juice window's hide handler fires.
            AddStep().DebugName("let's Feast Someone")
                .ShowTutorialMessage(Data.Loc.Get("let'sFeastMessage"), true)
                .ShowOverheadArrowAt(() => Presenter.gui.makeJuice.genericView.GetTransform("btnClose"), new UnityEngine.Vector3(-100, -45), new UnityEngine.Vector3(0, 0, 90))
                .ShowRect(() => Presenter.gui.makeJuice.genericView.GetComponent<UnityEngine.RectTransform>("btnClose"))
                .Until(Presenter.gui.makeJuice.OnHideHandler);

            // The static exercise-start event is subscribed in the same step that spawns the
            // juicer. characterSeats fires once that juicer starts an exercise on non-null
            // equipment.
            AddStep().DebugName("Spawn & wait for client")
                .Do(() => View.CameraHelpers.CameraController.instance.Animate(new View.CameraHelpers.CameraMovement { Position = Presenter.GetRoomView(RoomType.JuiceBar).RoomObject.transform.position, Rotation = 0, Zoom = 0.8f }))
                .ShowBlockRect(false)
                .Subscribe(() => StaticEvent<CharacterStartExerciseEvent.Delegate, Person, Estate.Equipment, Data.Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Event +=
                    OnCharacterStartExerciseEvent,
                () => StaticEvent<CharacterStartExerciseEvent.Delegate, Person, Estate.Equipment, Data.Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Event -=
                    OnCharacterStartExerciseEvent
                )
                .Do(() =>
                {
                    // Spawns the juicer for the juice bar with a fast immediate entrance, using
                    // the spawn key "juicer_spawn_tutorial".
                    person = PersonManager.CreateJuicer(RoomType.JuiceBar, Person.EntranceMode.ImmediateEntranceFast, "juicer_spawn_tutorial");
                })
                .ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector3(0, 50, 0))
                .Until(characterSeats);

            // The camera moves to the juicer's world position provider and reuses
            // cameraMovementComplete to end the step.
            AddStep().DebugName("Move camera to client")
                .ShowBlockRect(false)
                .MoveCamera(() => { return Presenter.GetWorldPositionProvider(person); }, false, (bool result) => cameraMovementComplete.Invoke(), false)
                .Until(cameraMovementComplete);

            // Highlights an 80x150 rect offset (0, 25) around the juicer and ends only when that
            // juicer becomes selected.
            AddStep().DebugName("Click on client")
                .ShowTutorialMessage(Data.Loc.Get("dragJuiceMessage"), true)
                .ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector3(0, 50, 0))
                .ShowRect(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector2(80, 150), new UnityEngine.Vector2(0, 25), true)
                .Subscribe(() => StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnCharacterSelected, () => StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnCharacterSelected)
                .Until(characterSelected);

            // Ends when juice consumption starts for this juicer; consumption started by anyone
            // else is ignored by the handler.
            AddStep().DebugName("Drag juice")
                .ShowTutorialMessage(Data.Loc.Get("dragJuiceMessage"))
                .ShowRect(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector2(260, 220), new UnityEngine.Vector2(-195, 60), true)
                .Subscribe(() => LogicJuiceBar.OnJuiceConsumeStarted += OnJuiceConsumeStarted, () => LogicJuiceBar.OnJuiceConsumeStarted -= OnJuiceConsumeStarted)
                .Until(juiceConsumeStarted)
                .DoAtFinish(() =>
                {
                    // After the drag, the juicer is deselected and its exercise task duration is
                    // set to zero. "Wait for consume end" later sets a 2.5 second duration on the
                    // same task.
                    PersonManager.DeselectCharacterIfSelectedRequest(person.id);

                    // FindTask can return null, for example if the exercise task has already
                    // ended; the update is then skipped.
                    var task = person.FindTask<TaskExercise>();
                    if (task != null) task.UpdateDuration(TimeSpan.Zero);
                });

            AddStep().DebugName("Move to Tree")
                .Do(() =>
                {
                    // Repeatedly requests free skips on the tree's logic until the actor reports
                    // numFruits equal to maxFruits.
                    while (fruitTreeActor.numFruits < fruitTreeActor.maxFruits)
                    {
                        FruitTreeLogic logicFruitTree;
                        if (LogicJuiceBar.FruitTrees.TryGetValue(fruitTreeActor.id, out logicFruitTree))
                            logicFruitTree.TrySkipAsync(Common.SkipLogic.Settings.FreeSkipSettings.Instance);
                    }
                })
                .BreakAtStartIf(() => fruitTreeActor == null || fruitTreeActor.overheadUIIcon == null || fruitTreeActor.numFruits < fruitTreeActor.maxFruits)
                .ShowBlockRect(false)
                .MoveCamera(() => { return GetApplePositionProvider(); }, false, (bool result) => cameraMovementComplete.Invoke(), false)
                .Until(cameraMovementComplete);

            // Skipped when the tree actor or its overhead icon is missing, or when the tree isn't
            // full. While waiting, tree 0 is selected; DoAtFinish resets the selection to -1.
            AddStep().DebugName("Collect from tree")
                .BreakAtStartIf(() => fruitTreeActor == null || fruitTreeActor.overheadUIIcon == null || fruitTreeActor.numFruits < fruitTreeActor.maxFruits)
                .ShowRect(() => fruitTreeActor.overheadUIIcon.worldPositionProvider, new UnityEngine.Vector2(180, 275), new UnityEngine.Vector2(0, -80), true)
                .ShowTutorialMessage(Data.Loc.Get("let'sCollectApplesMessage"), true)
                .ShowOverheadArrowAt(() => fruitTreeActor.overheadUIIcon.worldPositionProvider, new UnityEngine.Vector3(0, 50, 0), new UnityEngine.Vector3(0, 0, 0))
                .Subscribe(() => LogicJuiceBar.onFruitCollected += OnFruitCollected, () => LogicJuiceBar.onFruitCollected -= OnFruitCollected)
                .Do(() => { LogicJuiceBar.SelectFruitTreeByIndex(0); })
                .Until(appleCollected)
                .DoAtFinish(() => { LogicJuiceBar.SelectFruitTreeByIndex(-1); })
                ;

            // Returns the camera from the tree to the juicer after the fruit is collected.
            AddStep().DebugName("Move back to person")
                .ShowBlockRect(false)
                .MoveCamera(() => Presenter.GetWorldPositionProvider(person), false, (bool result) => cameraMovementComplete.Invoke(), false)
                .Until(cameraMovementComplete);

            AddStep().DebugName("Wait for consume end")
                .ShowRect(() => (UnityEngine.RectTransform)Presenter.gui.hud.skipPanel.transform, true)
                .Do(() =>
                {
                    // Gives the juicer's exercise task a 2.5 second duration and selects the
                    // juicer, while the HUD skip panel is highlighted.
                    var duration = TimeSpan.FromSeconds(2.5);

                    var task = person.FindTask<TaskExercise>();
                    if (task != null) task.UpdateDuration(duration);

                    PersonManager.SelectCharacterRequest(person.id);
                })
                .ShowTutorialMessage(Data.Loc.Get("collectJuicerRewardMessage"), true)
                .Subscribe(() => LogicJuiceBar.OnJuiceConsumeEnded += OnJuiceConsumeEnded, () => LogicJuiceBar.OnJuiceConsumeEnded -= OnJuiceConsumeEnded)
                .Until(juiceConsumeEnded);

            // Skipped when the juicer is no longer in the Workout state. Otherwise it waits for
            // any juice quest to be claimed.
            AddStep().DebugName("Collect Reward")
                .BreakAtStartIf(() => person.state != Data.Person.PersonState.Workout)
                .ShowRect(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector2(80, 150), new UnityEngine.Vector2(0, 25), true)
                .ShowTutorialMessage(Data.Loc.Get("collectJuicerRewardMessage"), true)
                .ShowOverheadArrowAt(() => Presenter.GetWorldPositionProvider(person), new UnityEngine.Vector3(0, 70, 0), new UnityEngine.Vector3(0, 0, 0))
                .Subscribe(() => LogicQuests.juiceQuests.onQuestClaimed += OnRewardCollect, () => LogicQuests.juiceQuests.onQuestClaimed -= OnRewardCollect)
                .Until(rewardCollected);

            // Called only after every step is added, so the base sequence receives the complete
            // chain.
            base.Start();
        }

        /// <summary>
        /// Reverses the AllowRoomsActivation(false) and LockCamera(true) calls made by earlier
        /// steps before the base completes the sequence.
        /// </summary>
        protected override void CompleteSequence()
        {
            RoomManager.AllowRoomsActivation(true);
            Presenter.LockCamera(false);

            base.CompleteSequence();
        }

        /// <summary>
        /// While the player drags, the step arrow is hidden and replaced by the slot hint.
        /// </summary>
        void OnJuiceDragBegin()
        {
            Presenter.HideArrow(makeJuiceStep);
            Presenter.ShowTextHintMessage(Data.Loc.Get("dradToEmptySlotMessage"), true);
        }
        /// <summary>
        /// When the drag ends without completing the step, the arrow and the original make-juice
        /// hint are restored.
        /// </summary>
        void OnJuiceDragEnd()
        {
            ShowMakeJuiceArrow();
            Presenter.ShowTextHintMessage(Data.Loc.Get("makeAppleJuiceMessage"), true);
        }
        /// <summary>
        /// Forwards every onJuiceAddInOrder without filtering, so the first juice placed into any
        /// order ends the step.
        /// </summary>
        void OnJuiceInOrder()
        {
            juiceMakeStart.Invoke();
        }

        void ShowMakeJuiceArrow()
        {
            Presenter.ShowArrow(makeJuiceStep, () => Presenter.gui.makeJuice.recipes[0].transform, new UnityEngine.Vector3(50, 0, 0), new UnityEngine.Vector3(0, 0, -90));
        }

        void OnJuiceOrderskip()
        {
            juiceMakeSkip.Invoke();
        }

        /// <summary>
        /// Compares against the spawned juicer's id; before the spawn, person is null and the event
        /// is ignored.
        /// </summary>
        void OnJuiceConsumeStarted(int personId, int equipmentId, Storables.StorableType juiceType)
        {
            if (person != null && person.id == personId)
                juiceConsumeStarted.Invoke();
        }

        void OnJuiceConsumeEnded(int personId, int equipmentId)
        {
            if (person != null && person.id == personId)
                juiceConsumeEnded.Invoke();
        }

        /// <summary>
        /// The parameter shadows the field, hence this.person. Reference equality means only the
        /// exact spawned instance counts.
        /// </summary>
        void OnCharacterStartExerciseEvent(Person person, Estate.Equipment equipment, Data.Exercise exercise, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            if (person != null && object.ReferenceEquals(person, this.person) && equipment != null)
                characterSeats.Invoke();
        }

        /// <summary>
        /// Selection alone counts; the focus flag is ignored, and deselection events never advance
        /// the step.
        /// </summary>
        void OnCharacterSelected(Person person, bool selected, bool focus)
        {
            if (selected && person == this.person)
                characterSelected.Invoke();
        }

        /// <summary>
        /// Any collection from any tree, in any amount, completes "Collect from tree".
        /// </summary>
        void OnFruitCollected(string fruitTreeName, int collected)
        {
            appleCollected.Invoke();
        }

        /// <summary>
        /// Any claim on juiceQuests completes the final step, whichever juice quest it is.
        /// </summary>
        void OnRewardCollect()
        {
            rewardCollected.Invoke();
        }

        /// <summary>
        /// Builds a fresh provider on each call for the camera move. When no tree actor was found
        /// it returns null.
        /// </summary>
        IWorldPositionProvider GetApplePositionProvider()
        {
            if (fruitTreeActor != null)
            {
                return new View.Actors.OverheadUI.ActorPositionWorldPositionProvider<string>(fruitTreeActor, true, true);
            }

            return null;
        }

        /// <summary>
        /// Reacts only to the juice bar unlock, and only while this sequence isn't running. It then
        /// asks the tutorial logic to start whichever sequences are needed.
        /// </summary>
        void OnRoomUnlock(RoomType roomType)
        {
            if (roomType == RoomType.JuiceBar && !IsRunning)
                Logic.StartNeededSequences();
        }
    }
}
