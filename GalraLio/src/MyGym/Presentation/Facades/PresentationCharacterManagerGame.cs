/*
 * Game-mode presentation for characters. It turns bridge events from the character logic into
 * actor highlights, overhead icons and HUD panel changes. It also sends player input back to the
 * logic as requests: character clicks, floor clicks, overhead icon clicks and HUD panel buttons.
 * Awake creates hidden cursor instances, subscribes the HUD handlers to the base class's character
 * events and starts the ready-to-skip coroutine; Start then wires the visitor and sportsman panels
 * reached through gui. UpdateOverheadUi picks one icon from the person's state, interface type and
 * quest stage, and it is run again after delays so short-lived happy or angry icons give way to
 * the regular one. Ready-to-skip events fill a queue that the coroutine polls, and ending an
 * exercise or destroying a character takes the actor back out of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BridgeBinder;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using InterruptType = GalraLio.MyGym.Data.Exercise.InterruptType;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Presentation.Facades
{
#pragma warning disable CS0618
    /// <summary>
    /// Game-scene character manager; one per GameObject, and its cursor instances are parented to
    /// its own transform.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Character Manager Game")]
    public class PresentationCharacterManagerGame : PresentationCharacterManagerBase
    {
#pragma warning restore CS0618
        /// <summary>
        /// Indexed by CharacterCursorType value: GetCursorInstance casts the enum to int and reads
        /// the same slot of instancedCursors, so entry order must follow the enum order.
        /// </summary>
        [InspectorHelpers.ReorderableList(LabelsEnumType = typeof(CharacterCursorType)), Header("Selection cursor settings"), SerializeField]
        protected GameObject[] cursorPrefabs;

        /// <summary>
        /// Instanced once in Awake. It is moved under the selected actor's room object whenever a
        /// floor click produces an accepted move request.
        /// </summary>
        [SerializeField]
        protected GameObject moveDestinationCursorPrefab;

        /// <summary>
        /// Also the delay before UpdateOverheadUi runs again, so the regular overhead comes back
        /// about when the angry icon auto-hides.
        /// </summary>
        [SerializeField, Tooltip("Time (in seconds) after which to hide 'Angry' Overhead UI icons after refusing exercise."), Header("Characters setup settings")]
        protected float exerciseRefusedAngryIconDisplayTime = 2f;

        /// <summary>
        /// Same role as the refusal time, but for the happy icon shown when an exercise is
        /// scheduled.
        /// </summary>
        [SerializeField]
        protected float exerciseStartHappyIconDisplayTime = 2f;

        /// <summary>
        /// Wait between passes of ReadyToSkipProcessingJob; zero or a negative value makes it check
        /// every frame instead.
        /// </summary>
        [SerializeField]
        protected float readyToSkipSwitchingLagTime = 4f;

        /// <summary>
        /// One shared icon, created in Awake and reused above whichever juicer is selected while
        /// its juice quest is incomplete.
        /// </summary>
        [SerializeField, Header("Overhead UI")]
        protected JuicerOrderIcon.Holder juicerOrderIcon = new JuicerOrderIcon.Holder();

        /// <summary>
        /// Same length as cursorPrefabs; slots whose prefab is null stay null and GetCursorObject
        /// returns null for them.
        /// </summary>
        private GameObject[] instancedCursors;

        private GameObject moveDestinationCursorInstance;

        /// <summary>
        /// Actors waiting for the skip timer, in arrival order; the processing job always shows the
        /// first entry and never removes it. Only DestroyCharacterRequest and EndExerciseRequest
        /// take actors out.
        /// </summary>
        private readonly List<ICharacterActor> readyToSkipActors = new List<ICharacterActor>(32);

        protected override void Awake()
        {
            base.Awake();
            if (cursorPrefabs != null)
            {
                // Each cursor is created once, parented without keeping its world position, and
                // left inactive; this class only hands them out through GetCursorObject.
                instancedCursors = new GameObject[cursorPrefabs.Length];
                for (int i = 0; i < cursorPrefabs.Length; i++)
                {
                    if (cursorPrefabs[i] != null)
                    {
                        instancedCursors[i] = Instantiate(cursorPrefabs[i]);
                        instancedCursors[i].transform.SetParent(transform, false);
                        instancedCursors[i].SetActive(false);
                    }
                }
            }

            // The destination cursor stays hidden until the first accepted move request.
            if (moveDestinationCursorPrefab != null)
            {
                moveDestinationCursorInstance = Instantiate(moveDestinationCursorPrefab);
                moveDestinationCursorInstance.transform.SetParent(transform, false);
                moveDestinationCursorInstance.SetActive(false);
            }

            // Floor clicks drive OnFloorPointerClick. Without a club provider no floor handler is
            // attached, so clicking the floor never moves the selected character.
            if (clubInteractionProvider != null)
                clubInteractionProvider.onFloorPointerClick += OnFloorPointerClick;

            // The HUD handlers listen on the base class's character events. Each one defers its
            // work with DelayedInvoke and reads the actor again by id.
            onCharacterSelected += OnCharacterSelected_HUDUpdate;
            onCharacterDeselected += OnCharacterDeselected_HUDUpdate;
            onStartExercise += OnStartExercise_HUDUpdate;
            onSwitchExercise += OnSwitchExercise_HUDUpdate;
            onEndExercise += OnEndExercise_HUDUpdate;

            // Builds the reusable juicer order icon before any Workout-state overhead update can
            // need it.
            juicerOrderIcon.Instantiate(this);

            // The loop never ends by itself; it stops only when Unity stops the coroutine, as when
            // the GameObject is deactivated or destroyed.
            StartCoroutine(ReadyToSkipProcessingJob());
        }

        protected override void Start()
        {
            base.Start();
            // The visitor panel's buttons are routed back here: claim acts on the current
            // selection, and kick asks for confirmation first.
            var hudVisitor = gui.hud.personPanel.visitor;
            hudVisitor.Init(this);
            gui.hud.sportsmanPanel.Init(this);
            hudVisitor.OnClaimRequest = OnVisitorPanelClaimVisitorQuest;
            hudVisitor.OnKickRequest = KickSelectedVisitor;
            // Every window opening goes through OnWindowOpened, which ends the selection for modal
            // windows and for windows that hide overhead UI.
            gui.windows.OnWindowOpened_Callback += OnWindowOpened;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Listeners are cleared before Hide, so whatever Hide raises through onHide reaches no
            // handler bound to this manager during teardown.
            gui.hud.skipPanel.onHide.RemoveAllListeners();
            gui.hud.skipPanel.Hide();
            
            gui.hud.exerciseSelectorPanel.onHide.RemoveAllListeners();
            gui.hud.exerciseSelectorPanel.Hide();
            
            // Resets the person panel the same way as when a selection ends.
            gui.hud.personPanel.OnCharacterDeselected();

            // Removes the handlers that Awake attached to the character events.
            onCharacterSelected -= OnCharacterSelected_HUDUpdate;
            onCharacterDeselected -= OnCharacterDeselected_HUDUpdate;
            onStartExercise -= OnStartExercise_HUDUpdate;
            onSwitchExercise -= OnSwitchExercise_HUDUpdate;

            if (clubInteractionProvider != null)
                clubInteractionProvider.onFloorPointerClick -= OnFloorPointerClick;
        }

        //=====================================================================
        // Cursors
        //=====================================================================

        public override GameObject GetCursorObject(CharacterCursorType type)
        {
            // Returns null for a type outside the prefab array or for a slot whose prefab was
            // missing.
            return GetCursorInstance(type);
        }

        //=====================================================================
        // Actions
        //=====================================================================
        public override void KickVisitor(int id)
        {
            // The public actions are only requests to the logic. With no logic they do nothing,
            // and SelectCharacter reports false.
            if (logic != null)
                logic.KickRequest(id);
        }

        public override void ClaimQuest(int id)
        {
            if (logic != null)
                logic.ClaimQuestRequest(id);
        }

        public override bool SelectCharacter(int id)
        {
            // True only when logic exists and accepts the selection.
            return logic != null && logic.SelectCharacterRequest(id);
        }

        public override void DeselectCharacter(int id)
        {
            if (logic != null)
                logic.DeselectCharacterIfSelectedRequest(id);
        }


        //=====================================================================
        // Bridge Event Receivers
        //=====================================================================
        [BindBridgeEvent("CharacterSelectionEvent")]
        internal void OnCharacterSelectionEvent(int id, bool selected, bool focus)
        {
            ICharacterActor actor;
            // The HUD refresh at the end runs even for an unknown id, so the HUD still updates
            // when no actor exists.
            if (Actors.TryGetValue(id, out actor))
            {
                var personInfo = actor.personInfo;

                // Selecting highlights the actor and raises the selected event, which the HUD
                // handler consumes; with focus set, the camera is also centred on the actor.
                if (selected)
                {
                    actor.SetSelection(true);

                    SendCharacterSelectedEvent(personInfo, focus);

                    if (focus)
                        View.CameraHelpers.CameraController.instance.CenterCameraOn(actor.position);
                }
                else
                {
                    actor.SetSelection(false);

                    SendCharacterDeselectedEvent(personInfo);
                }

                // Runs after both branches, because several icons depend on whether this actor is
                // the selected one, such as FrontIcon and the juicer order icon.
                UpdateOverheadUi(actor);
            }

            gui.hud.RequestUpdateHUD();
        }

        [BindBridgeEvent("CharacterRefusedExerciseEvent")]
        internal void OnCharacterRefusedExerciseEvent(int id, int equipmentId, int exerciseId)
        {
            ICharacterActor actor;
            if (Actors.TryGetValue(id, out actor))
            {
                // A one-off fading Angry icon that hides itself after
                // exerciseRefusedAngryIconDisplayTime.
                var angryIconHolder = new OverheadIconInstanceHolder<AnimatedActionIcon>(CharacterOverheadFadingIconPrefab);

                var data = new OverheadUIDataCharacter();
                angryIconHolder.icon.autoHideDelay = exerciseRefusedAngryIconDisplayTime;
                data.state = OverheadUIDataCharacter.State.Angry;
                data.ApplyData(angryIconHolder.instance);
                // Clicks on the angry icon get no handler.
                angryIconHolder.instance.onClick.RemoveAllListeners();
                // Drawn in front only when the refusing character is the selected one.
                angryIconHolder.icon.FrontIcon = id == logic.selectedCharacterId;
                angryIconHolder.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;

                actor.SetOverheadUIIcon(angryIconHolder, true);

                // The character halts, then the Refuse emote is queued with the arguments passed
                // as they stand.
                actor.StopMovement();
                actor.QueuePlayEmoteAnimation(AnimationSocial.Refuse, 1, true);

                // After the angry icon's display time, the regular overhead for the character's
                // state at that moment is rebuilt.
                StartCoroutine(UpdateOverheadUiAfterDelayJob(id, exerciseRefusedAngryIconDisplayTime));
            }
        }

        /// <summary>
        /// Queues Actors whose running workout can be skipped; ReadyToSkipProcessingJob later shows
        /// the skip timer for the first of them.
        /// </summary>
        [BindBridgeEvent("CharacterReadyToSkipExerciseEvent")]
        internal void OnCharacterReadyToSkipExerciseEvent(int id, int equipmentId, int exerciseId)
        {
            // At player level 1 or below the skip queue is never filled.
            if (playerProfileInteractionProvider.level <= 1) // Fix visitors come home warning notification
            {
                return;
            }

            ICharacterActor actor;
            // Only Actors in the room whose name matches the Club-type room are queued; Actors in
            // any other room never get the skip prompt.
            if (Actors.TryGetValue(id, out actor) && actor.personInfo.roomName == clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.Club).RoomConductor.RoomSetupDataInfo.name) // Fix hud exercise skip visitors from spa
            {
                // The actor stays queued until its exercise ends or it is destroyed; being shown
                // the timer does not dequeue it.
                readyToSkipActors.Add(actor);
                Debug.LogFormat("Add actor {0} to ready to skip list", actor.personInfo.name);
            }
        }

        [BindBridgeEvent("CharacterSchedulePendingExerciseEvent")]
        internal void OnCharacterSchedulePendingExerciseEvent(int id, int equipmentId, int exerciseId, ExerciseInitiator initiator, TimeSpan duration)
        {
            ICharacterActor actor;
            if (Actors.TryGetValue(id, out actor))
            {
                // Same pattern as the refusal icon, but with the Happy state and its own display
                // time; clicks on it get no handler.
                var happyIconHolder = new OverheadIconInstanceHolder<AnimatedActionIcon>(CharacterOverheadFadingIconPrefab);

                var data = new OverheadUIDataCharacter();
                happyIconHolder.icon.autoHideDelay = exerciseStartHappyIconDisplayTime;
                data.state = OverheadUIDataCharacter.State.Happy;
                data.ApplyData(happyIconHolder.instance);
                happyIconHolder.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;

                happyIconHolder.instance.onClick.RemoveAllListeners();
                happyIconHolder.icon.FrontIcon = id == logic.selectedCharacterId;
                actor.SetOverheadUIIcon(happyIconHolder, true);

                // Rebuilds the regular overhead once the happy icon's time has passed.
                StartCoroutine(UpdateOverheadUiAfterDelayJob(id, exerciseStartHappyIconDisplayTime));
            }
        }

        /// <summary>
        /// Switching or cancelling a pending exercise only needs a fresh overhead for the person's
        /// current state.
        /// </summary>
        [BindBridgeEvent("CharacterSwitchPendingExerciseEvent")]
        internal void OnCharacterSwitchPendingExerciseEvent(int id, int exerciseId, TimeSpan duration)
        {
            UpdateOverheadUi(id);
        }

        [BindBridgeEvent("CharacterCancelPendingExerciseEvent")]
        internal void OnCharacterCancelPendingExerciseEvent(int id, int equipmentId)
        {
            UpdateOverheadUi(id);
        }

        [BindBridgeEvent("CharacterLevelUpEvent")]
        internal void OnCharacterLevelUpEvent(int id, int newLevel)
        {
            ICharacterActor actor;
            if (Actors.TryGetValue(id, out actor))
            {
                // The old icon is dropped at once, and the new one is built later through
                // DelayedInvoke instead of in this call.
                actor.RemoveOverheadUIIcon();

                DelayedInvoke(() => UpdateOverheadUi(id));
            }
        }


        //=====================================================================
        // Character
        //=====================================================================
        protected override void OnCharacterClick(int actorId, PointerEventData eventData)
        {
            // Clicks on characters are ignored while a pop-up window is current.
            if (gui.windows.GetCurrentType() is View.UI.WindowTypes.PopUp)
                return;

            if (logic != null)
                logic.SelectCharacterRequest(actorId);
        }

        private OverheadIconInstanceHolder<SingleActionIcon> OverheadIconHolderForPerson(IPersonInfo personInfo)
        {
            // Trainer clients get their own icon prefab; every other person uses the default one.
            if (personInfo is IPersonTrainerClientInfo)
                return new OverheadIconInstanceHolder<SingleActionIcon>(CharTrainClientOverheadIconPrefab);
            else
                return new OverheadIconInstanceHolder<SingleActionIcon>(CharacterOverheadIconPrefab);
        }

        /// <summary>
        /// Chooses the overhead from personInfo.state first, then from the person's interface type
        /// and quest stage. WorkoutPending and InQueue, and states not listed, leave the current
        /// icon untouched.
        /// </summary>
        protected override void UpdateOverheadUi(ICharacterActor actor)
        {
            IPersonInfo personInfo = actor.personInfo;
            int actorId = actor.id;

            switch (personInfo.state)
            {
                case PersonState.Entering:
                    // Juicers keep their icon while entering; everyone else loses it.
                    if (!(personInfo is IPersonJuicerInfo))
                        actor.RemoveOverheadUIIcon();
                    break;

                case PersonState.Idle:
                    // Idle visitors have their icon rebuilt from the quest stage; with no quest
                    // stage they are left with none.
                    if (personInfo is IPersonVisitorInfo)
                    {
                        actor.RemoveOverheadUIIcon();
                        QuestStage? questStage = logic.GetQuestStage(actor.id);
                        if (questStage != null)
                        {
                            // This check sits inside the visitor branch, so it only applies to
                            // persons that are both visitors and trainer clients.
                            if (personInfo is IPersonTrainerClientInfo && questStage == QuestStage.InProgress)
                                return; // Don't add any overhead.

                            // A completed quest with an active or ad-available coin multiplier
                            // gets the multiplier icon from SetRewardMultiplierOverhead; only when
                            // that returns false is a plain icon built here.
                            if (!SetRewardMultiplierOverhead(actor, personInfo as IPersonVisitorInfo, questStage))
                            {
                                var uiElementHolder = OverheadIconHolderForPerson(personInfo);

                                OverheadUIDataCharacter data = new OverheadUIDataCharacter();

                                // New shows a question mark at level 0. Completed shows
                                // BecameSportsmen when the quest turns the visitor into a
                                // sportsman, and Gold otherwise.
                                switch (questStage.Value)
                                {
                                    case QuestStage.New:
                                        data.state = OverheadUIDataCharacter.State.Question;
                                        data.level = 0;
                                        break;
                                    case QuestStage.Completed:
                                        VisitorQuestLogic visitorQuest = questsInteractionProvider.GetVisitorQuest(actorId);
                                        if (visitorQuest != null && visitorQuest.ShouldBecomeSportsman)
                                        {
                                            data.state = OverheadUIDataCharacter.State.BecameSportsmen;
                                        }
                                        else
                                        {
                                            data.state = OverheadUIDataCharacter.State.Gold;
                                        }
                                        break;
                                    case QuestStage.InProgress:
                                        // A missing quest or objective makes the null-conditional
                                        // chain yield null, which falls back to Gold at level 0.
                                        VisitorQuestObjectiveData visitorQuestObjectiveData = questsInteractionProvider.GetVisitorQuest(actor.id)?.CurrentObjective?.GetData();
                                        if (visitorQuestObjectiveData == null)
                                        {
                                            data.state = OverheadUIDataCharacter.State.Gold;
                                            data.level = 0;
                                        }
                                        else if (visitorQuestObjectiveData.type == VisitorQuestType.Exercise)
                                        {
                                            // Exercise objectives show the wanted exercise's icon,
                                            // with its tier as the level.
                                            data.state = OverheadUIDataCharacter.State.Desire;
                                            data.actionIcon = visitorQuestObjectiveData.exercise.icon;
                                            data.level = visitorQuestObjectiveData.exercise.tier;
                                        }
                                        else if (visitorQuestObjectiveData.type == VisitorQuestType.Stats)
                                        {
                                            // Stats objectives map the exercise type to a
                                            // body-part state; a type outside these four leaves
                                            // the state as the new data object had it.
                                            switch (visitorQuestObjectiveData.exerciseType)
                                            {
                                                case ExerciseType.Arms:
                                                    data.state = OverheadUIDataCharacter.State.Arms;
                                                    break;
                                                case ExerciseType.Cardio:
                                                    data.state = OverheadUIDataCharacter.State.Cardio;
                                                    break;
                                                case ExerciseType.Legs:
                                                    data.state = OverheadUIDataCharacter.State.Legs;
                                                    break;
                                                case ExerciseType.Torso:
                                                    data.state = OverheadUIDataCharacter.State.Torso;
                                                    break;
                                            }
                                            // The remaining count is goal minus done. For example,
                                            // a goal of 10 with 4 done shows 6.
                                            data.statRemaining = visitorQuestObjectiveData.iterationsGoal - visitorQuestObjectiveData.iterationsDone;
                                            data.level = 0;
                                        }
                                        else
                                            data.state = OverheadUIDataCharacter.State.Angry;
                                        break;
                                }

                                data.ApplyData(uiElementHolder.instance);

                                // Listeners are cleared before the select-and-claim handler is
                                // added, so a click runs that handler alone.
                                uiElementHolder.instance.onClick.RemoveAllListeners();
                                uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                                // Drawn in front only for the selected character.
                                uiElementHolder.icon.FrontIcon = actorId == logic.selectedCharacterId;

                                actor.SetOverheadUIIcon(uiElementHolder, true);
                            }
                        }
                    }
                    else if (!(personInfo is IPersonTrainerInfo))
                    {
                        // Idle persons that are neither visitors nor trainers lose their icon;
                        // trainers keep whatever they show.
                        actor.RemoveOverheadUIIcon();
                    }

                    break;

                case PersonState.Leaving:
                    // Visitors and trainer clients keep their icon while leaving; everyone else
                    // loses it.
                    if (!(personInfo is IPersonVisitorInfo) && !(personInfo is IPersonTrainerClientInfo))
                        actor.RemoveOverheadUIIcon();
                    break;

                case PersonState.ExerciseComplete:
                    // ExerciseComplete always clears the icon first; the branches below may then
                    // set a new one.
                    actor.RemoveOverheadUIIcon();
                    if (personInfo is IPersonVisitorInfo)
                    {
                        QuestStage? questStage = logic.GetQuestStage(actor.id);
                        if (questStage != null)
                        {
                            // In this branch a trainer client shows nothing until its quest is
                            // Completed.
                            if (personInfo is IPersonTrainerClientInfo && questStage.Value != QuestStage.Completed)
                                return; // Don't add any overhead.

                            if (!SetRewardMultiplierOverhead(actor, personInfo as IPersonVisitorInfo, questStage))
                            {
                                var uiElementHolder = OverheadIconHolderForPerson(personInfo);

                                OverheadUIDataCharacter data = new OverheadUIDataCharacter();
                                // Completed quests show BecameSportsmen or Gold, as in the Idle
                                // case; any other stage shows Complete.
                                if (questStage.Value == QuestStage.Completed)
                                {
                                    VisitorQuestLogic visitorQuest = questsInteractionProvider.GetVisitorQuest(actorId);
                                    if (visitorQuest != null && visitorQuest.ShouldBecomeSportsman)
                                    {
                                        data.state = OverheadUIDataCharacter.State.BecameSportsmen;
                                    }
                                    else
                                    {
                                        data.state = OverheadUIDataCharacter.State.Gold;
                                    }
                                }
                                else
                                {
                                    data.state = OverheadUIDataCharacter.State.Complete;
                                }
                                data.ApplyData(uiElementHolder.instance);

                                uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                                uiElementHolder.icon.FrontIcon = actorId == logic.selectedCharacterId;

                                actor.SetOverheadUIIcon(uiElementHolder, true);
                            }
                        }
                    }
                    else if (personInfo is IPersonJuicerInfo)
                    {
                        // At ExerciseComplete a juicer only gets an icon when its quest is
                        // Completed, and then it is always Gold.
                        QuestStage? questStage = logic.GetQuestStage(actor.id);
                        if (questStage != null)
                        {
                            if (questStage.Value == QuestStage.Completed)
                            {
                                var uiElementHolder = OverheadIconHolderForPerson(personInfo);

                                OverheadUIDataCharacter data = new OverheadUIDataCharacter();
                                data.state = OverheadUIDataCharacter.State.Gold;
                                data.ApplyData(uiElementHolder.instance);

                                uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                                uiElementHolder.icon.FrontIcon = actorId == logic.selectedCharacterId;

                                actor.SetOverheadUIIcon(uiElementHolder, true);
                            }
                        }
                    }
                    else if (personInfo is IPersonSportsmanInfo)
                    {
                        // Sportsmen always show Complete with the default prefab, whatever their
                        // quest.
                        var uiElementHolder = new OverheadIconInstanceHolder<SingleActionIcon>(CharacterOverheadIconPrefab);
                        OverheadUIDataCharacter data = new OverheadUIDataCharacter();
                        data.state = OverheadUIDataCharacter.State.Complete;
                        data.ApplyData(uiElementHolder.instance);

                        uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                        uiElementHolder.icon.FrontIcon = actorId == logic.selectedCharacterId;

                        actor.SetOverheadUIIcon(uiElementHolder, true);
                    }
                    break;

                // A pending workout keeps whatever icon is shown, such as the happy icon set when
                // the exercise was scheduled.
                case PersonState.WorkoutPending:
                    break;

                case PersonState.Workout:
                    // During a workout only juicers are handled. Other persons keep their current
                    // icon, so a ready-to-skip timer set on them stays up.
                    if (personInfo is IPersonJuicerInfo)
                    {
                        actor.RemoveOverheadUIIcon();
                        var juiceQuest = questsInteractionProvider.GetJuiceQuest(actor.id);
                        if (juiceQuest != null)
                        {
                            // The selected juicer shows the shared order icon while its quest is
                            // incomplete, and nothing from this chain otherwise.
                            if (actorId == logic.selectedCharacterId)
                            {
                                if (!juiceQuest.Completed)
                                {
                                    juicerOrderIcon.icon.FrontIcon = true;
                                    actor.SetOverheadUIIcon(juicerOrderIcon, true);
                                }
                            }
                            else if (juiceQuest.IsNew)
                            {
                                // An unselected juicer with a new quest shows a question icon that
                                // is not drawn in front.
                                var data = new OverheadUIDataCharacter();
                                data.state = OverheadUIDataCharacter.State.Question;
                                var uiElementHolder = OverheadIconHolderForPerson(personInfo);
                                data.ApplyData(uiElementHolder.instance);
                                uiElementHolder.icon.FrontIcon = false;
                                uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                                actor.SetOverheadUIIcon(uiElementHolder, true);
                            }
                            else if (!juiceQuest.Completed && juiceQuest.ReadyToComplete)
                            {
                                // A quest that is ready to complete but not yet completed shows a
                                // shaking animated icon at scale 1. The animation is set after
                                // SetOverheadUIIcon, on the component found on the actor's current
                                // icon.
                                var data = new OverheadUIDataCharacter();
                                data.state = OverheadUIDataCharacter.State.TimequestNew;
                                var uiElementHolder = new OverheadIconInstanceHolder<SingleActionAnimatedIcon>(CharacterOverheadAnimatedIconPrefab);
                                data.ApplyData(uiElementHolder.instance);
                                uiElementHolder.icon.FrontIcon = false;
                                uiElementHolder.icon.scaleRatio = 1f;

                                uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                                actor.SetOverheadUIIcon(uiElementHolder, true);
                                actor.overheadUIIcon.GetComponent<SingleActionAnimatedIcon>().curAnimation = SingleActionAnimatedIcon.Animations.Shaking;
                            }

                            // Separate from the chain above: when the quest is completed and the
                            // current workout is the exercise that completed it, Gold is set, for
                            // the selected juicer too.
                            if (juiceQuest.Completed && juiceQuest.ExerciseCompleteId == personInfo.workoutExercise.id)
                            {
                                var data = new OverheadUIDataCharacter();
                                data.state = OverheadUIDataCharacter.State.Gold;
                                var uiElementHolder = OverheadIconHolderForPerson(personInfo);
                                data.ApplyData(uiElementHolder.instance);
                                uiElementHolder.icon.FrontIcon = false;
                                uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                                actor.SetOverheadUIIcon(uiElementHolder, true);
                            }
                        }
                    }

                    break;

                case PersonState.InQueue:
                    break;

                case PersonState.Sentenced:
                    // Sentenced persons always lose their icon.
                    actor.RemoveOverheadUIIcon();

                    break;
            }
        }

        public override void DestroyCharacterRequest(int id)
        {
            ICharacterActor actor;
            // The actor leaves the skip queue before the base destroys it, so the processing job
            // never shows a timer on a removed actor.
            if (Actors.TryGetValue(id, out actor) && readyToSkipActors.Contains(actor))
            {
                readyToSkipActors.Remove(actor);
            }

            base.DestroyCharacterRequest(id);
        }

        public override void EndExerciseRequest(int id, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            // The base request runs first. Afterwards the actor leaves the skip queue, so no timer
            // is shown for a workout that has ended.
            base.EndExerciseRequest(id, equipmentId, exercise, initiator, flags);

            ICharacterActor actor;
            if (Actors.TryGetValue(id, out actor) && readyToSkipActors.Contains(actor))
            {
                readyToSkipActors.Remove(actor);
            }
        }

        protected override void OnTrainerEnter(int id)
        {
            // Simulate selection to make a proper visitor panel showing up.
            ICharacterActor actor;
            // Only ids with a spawned actor are selected.
            if (Actors.TryGetValue(id, out actor))
            {
                SelectCharacter(id);
            }
        }


        /// <summary>
        /// Returns true after setting the multiplier icon, which tells callers to skip their plain
        /// icon. It needs a Completed stage, a found quest and a coin reward, plus either an active
        /// multiplier above 1, or none active, a possible multiplier above 1 and a rewarded video
        /// ready. For example, active 1 and possible 2 with a video ready shows the ad button,
        /// while active 2 shows the active badge.
        /// </summary>
        private bool SetRewardMultiplierOverhead(ICharacterActor actor, IPersonVisitorInfo visitorInfo, QuestStage? questStage)
        {
            var actorId = actor.id;
            if (questStage != null && questStage.Value == QuestStage.Completed)
            {
                var visitorQuest = questsInteractionProvider.GetVisitorQuest(actorId);
                if (visitorQuest != null)
                {
                    var reward = visitorQuest.Reward;
                    if(reward.coins != null)
                    { 
                        var rewardMultiplierActive = visitorQuest.GetActiveCoinsMultiplier() > 1;
                        var rewardMultiplierInactive = !rewardMultiplierActive && visitorQuest.GetPossibleCoinsMultiplier() > 1;
                        // The ad check runs only when no multiplier is active, because of the
                        // short-circuit on rewardMultiplierInactive.
                        var rewardMultiplierAvailable = rewardMultiplierInactive && AdsInteractionProvider.IsRewardedVideoAvailable(DataTables.instance.AdvertisementBalance.placementCoinsRewardMultiplier);
                        if (rewardMultiplierActive || rewardMultiplierAvailable)
                        {
                            var uiElementHolder = new OverheadIconInstanceHolder<SingleActionIconWithRewardMultiplier>(CharacterOverheadIconWithRewardMultiplierPrefab);
                            OverheadUIDataCharacter data = new OverheadUIDataCharacter();
                            data.state = OverheadUIDataCharacter.State.Gold;
                            if (rewardMultiplierActive)
                            {
                                uiElementHolder.instance.ActiveMultiplier = true;
                            }
                            else if (rewardMultiplierAvailable)
                            {
                                uiElementHolder.instance.RewardMultiplier = true;
                                uiElementHolder.instance.onRewardMultiplierClick.RemoveAllListeners();
                                // The ad button plays a rewarded video. On success the quest is
                                // looked up again by id at callback time and its multiplier
                                // activated.
                                uiElementHolder.instance.onRewardMultiplierClick.AddListener(delegate
                                {
                                    AdsInteractionProvider.ShowRewardedVideo((result) =>
                                    {
                                        if (result)
                                        {
                                            visitorQuest = questsInteractionProvider.GetVisitorQuest(actorId);
                                            if (visitorQuest != null)
                                            {
                                                visitorQuest.ActivateCoinsMultiplier();
                                            }
                                            else
                                            {
                                                Debug.LogError($"Failed to get Visitor quest for actor id '{actorId}' to activate coins multiplier.");
                                            }
                                        }
                                        // Whatever the video result, deselecting and then
                                        // reselecting the character makes the selection events run
                                        // again.
                                        logic.DeselectCharacterIfSelectedRequest(actorId);
                                        logic.SelectCharacterRequest(actorId);
                                    }, DataTables.instance.AdvertisementBalance.placementCoinsRewardMultiplier);
                                });
                            }
                            data.ApplyData(uiElementHolder.instance);

                            // Clicking the icon itself still selects the character and requests
                            // the claim, separately from the ad button.
                            uiElementHolder.instance.onClick.RemoveAllListeners();
                            uiElementHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                            uiElementHolder.icon.FrontIcon = actorId == logic.selectedCharacterId;

                            actor.SetOverheadUIIcon(uiElementHolder, true);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the jumping timer icon, always drawn in front; clicking it asks the person to skip
        /// its workout. It also broadcasts CharacterShowReadyToSkipOverhead with the person's info.
        /// </summary>
        private void SetReadyToSkipOverhead(ICharacterActor actor)
        {
            var personId = actor.id;
            var overheadHolder = new OverheadIconInstanceHolder<AnimatedActionIcon>(CharacterOverheadFadingIconPrefab);
            var data = new OverheadUIDataCharacter();
            data.state = OverheadUIDataCharacter.State.Timer;
            data.ApplyData(overheadHolder.instance);
            overheadHolder.instance.animationType = AnimatedActionIcon.AnimationType.JumpingTimer;

            overheadHolder.instance.onClick.RemoveAllListeners();
            overheadHolder.instance.onClick.AddListener(() =>
            {
                OnOverheadUIClickSkipExercise(personId);
            });
            overheadHolder.icon.FrontIcon = true;
            actor.SetOverheadUIIcon(overheadHolder, true);
            StaticEvent<Logic.Persons.Events.CharacterShowReadyToSkipOverhead.Delegate, IPersonInfo>.Send(actor.personInfo);
        }

        private void OnWindowOpened(bool isModal, bool hideOverheadUI)
        {
            // Modal windows and windows that hide overhead UI end the current selection; any other
            // window leaves it alone.
            if (isModal || hideOverheadUI)
                logic.DeselectCharacterIfSelectedRequest(PersonData.InvalidId);
        }

        /// <summary>
        /// Turns a floor click into a move request for the selected character. The hit point's x/z
        /// is taken relative to the active room object's x/z, then rounded to room coordinates. For
        /// example, a hit at (12, 0, 7) in a room rooted at (10, 0, 5) gives (2, 2) before
        /// rounding.
        /// </summary>
        private void OnFloorPointerClick(PointerEventData eventData, Data.Room.RoomType roomName)
        {
            if (gui.windows.GetCurrentType() is View.UI.WindowTypes.PopUp)
                return;

            var room = clubInteractionProvider.activeRoom;
            // Needs an active room with a conductor, logic and a selection; otherwise the click
            // does nothing.
            if (room != null && room.RoomConductor != null && logic != null && logic.hasSelection)
            {
                ICharacterActor selectedActor;
                if (Actors.TryGetValue(logic.selectedCharacterId, out selectedActor))
                {
                    var worldPosition = eventData.pointerPressRaycast.worldPosition;
                    var rootPosition = new Vector2(room.RoomObject.transform.position.x, room.RoomObject.transform.position.z);
                    var floorPos = new Vector2(worldPosition.x, worldPosition.z);
                    var convertedPos = floorPos - rootPosition;
                    // The destination cursor is only shown when the logic accepts the move.
                    if (logic.MoveCharacterRequest(logic.selectedCharacterId, room.RoomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(convertedPos)))
                    {
                        // Move icon to destination position
                        if (moveDestinationCursorInstance != null)
                        {
                            // The cursor uses the unrounded offset at height 0, under the selected
                            // actor's room object. It is turned off before being moved and on
                            // again afterwards.
                            var cursorPosition = new Vector3(convertedPos.x, 0f, convertedPos.y);
                            moveDestinationCursorInstance.SetActive(false);
                            moveDestinationCursorInstance.transform.SetParent(selectedActor.roomConductor.roomObject.transform, false);
                            moveDestinationCursorInstance.transform.localPosition = cursorPosition;
                            moveDestinationCursorInstance.SetActive(true);
                        }
                    }
                }
            }
        }

        private void OnOverheadUIClickSelectCharacter(int actorId)
        {
            // Overhead icon clicks select the character if it is not already selected, then always
            // request a quest claim.
            if (logic.selectedCharacterId != actorId)
                logic.SelectCharacterRequest(actorId);

            logic.ClaimQuestRequest(actorId);
        }

        /// <summary>
        /// A person the logic cannot find makes the null-conditional call do nothing.
        /// </summary>
        private void OnOverheadUIClickSkipExercise(int actorId)
        {
            // The skip runs on its own; its result needs no handling here.
            _ = logic.GetPersonById(actorId)?.TrySkipAsync(null);
        }

        private GameObject GetCursorInstance(CharacterCursorType type)
        {
            // Casts the enum to an array index; an index outside the array returns null.
            var idx = (int)type;
            if (idx >= 0 && idx < instancedCursors.Length)
                return instancedCursors[idx];

            return null;
        }

        private void OnKickVisitorById(int id)
        {
            // Requests selection of the visitor, then opens the same confirmation as the panel's
            // kick button.
            logic.SelectCharacterRequest(id);
            KickSelectedVisitor();
        }

        private void KickSelectedVisitor()
        {
            // The selected id is captured when the dialog opens, so changing the selection before
            // confirming does not change who is kicked. Confirming with no selection does nothing.
            var selectedCharId = characterInteractionProvider.selectedCharacterId;
            gui.confirmWnd.OnCustom(Loc.Get("confirmSkipVisitorHeader"), Loc.Get("confirmSkipVisitorMessage"), null, true, null, -1, null);
            gui.confirmWnd.OnConfirm = delegate
            {
                if (selectedCharId != PersonData.InvalidId)
                    characterInteractionProvider.KickVisitor(selectedCharId);};
        }

        private void OnVisitorPanelClaimVisitorQuest()
        {
            // Claims only for the current selection; with nothing selected the request is skipped.
            if (logic.selectedCharacterId != PersonData.InvalidId)
                logic.ClaimQuestRequest(logic.selectedCharacterId);
        }

        /// <summary>
        /// Waits readyToSkipSwitchingLagTime seconds, or one frame when it is zero or less, then
        /// shows the timer on the first queued actor. That only happens when no queued actor has an
        /// active overhead icon. While the first actor's timer is up it blocks further calls, and
        /// the actor is not dequeued here.
        /// </summary>
        private IEnumerator ReadyToSkipProcessingJob()
        {
            while (true)
            {
                if (readyToSkipSwitchingLagTime > 0f)
                    yield return new WaitForSeconds(readyToSkipSwitchingLagTime);
                else
                    yield return null;

                if (readyToSkipActors.Any())
                {
                    if (readyToSkipActors.All((i) => i.overheadUIIcon == null || !i.overheadUIIcon.gameObject.activeSelf))
                    {
                        SetReadyToSkipOverhead(readyToSkipActors[0]);
                    }
                }
            }
        }

        private void ShowSkipPanel(IPersonInfo personInfo)
        {
            var showSkipPanel = false;
            // Juicers get the panel only when their quest is Completed and the current workout is
            // the quest's exercise; every other person always gets it.
            if (personInfo is IPersonJuicerInfo)
            {
                var questStage = logic.GetQuestStage(personInfo.id);
                if (questStage != null && questStage.Value == QuestStage.Completed)
                {
                    var juiceQuest = questsInteractionProvider.GetJuiceQuest(personInfo.id);
                    if (juiceQuest != null && personInfo.workoutExercise != null && personInfo.workoutExercise.id == juiceQuest.ExerciseId)
                    {
                        showSkipPanel = true;
                    }
                }
            }
            else
            {
                showSkipPanel = true;
            }

            if (showSkipPanel)
            {
                var personId = personInfo.id;

                // The person prices and performs its own skip (free in tutorials, none for
                // uninterruptable workouts).
                gui.hud.skipPanel.Display(personInfo as Logic.Common.SkipLogic.ISkippable, false,
                    () => logic.selectedCharacterId != personId,
                    null,
                    personInfo is IPersonJuicerInfo ? Loc.Get("idEating") : Loc.Get("idDoingExercise"));
            }
        }

        /// <summary>
        /// Each HUD handler captures the id, waits for DelayedInvoke, then reads the actor's
        /// current personInfo. It acts on the state at that later time and does nothing if the
        /// actor is gone.
        /// </summary>
        private void OnCharacterSelected_HUDUpdate(IPersonInfo personInfo, bool focus)
        {
            var personId = personInfo.id;
            DelayedInvoke(() =>
            {
                ICharacterActor actor;
                if (Actors.TryGetValue(personId, out actor))
                {
                    personInfo = actor.personInfo;

                    // Idle visitors, trainer clients and trainers get the exercise selector,
                    // active only when the player may control and train them. In any other state
                    // the selector is hidden.
                    if ((personInfo is IPersonVisitorInfo) || (personInfo is IPersonTrainerClientInfo) || (personInfo is IPersonTrainerInfo))
                    {
                        if (personInfo.state == PersonState.Idle)
                            gui.hud.exerciseSelectorPanel.SetActiveMode(personInfo.isPlayerControllable && personInfo.canBeTrainedByPlayer);
                        else
                            gui.hud.exerciseSelectorPanel.Hide();
                    }

                    // A person in a workout gets the skip panel when selected; this check is not
                    // limited to visitors.
                    if (personInfo.state == PersonState.Workout)
                    {
                        ShowSkipPanel(personInfo);
                    }
                }
            });
        }

        private void OnCharacterDeselected_HUDUpdate(IPersonInfo personInfo)
        {
            var personId = personInfo.id;
            DelayedInvoke(() =>
            {
                ICharacterActor actor;
                if (Actors.TryGetValue(personId, out actor))
                {
                    personInfo = actor.personInfo;

                    // Only visitors and trainer clients reset the selector here; trainers are left
                    // as they are, unlike on selection.
                    if ((personInfo is IPersonVisitorInfo) || (personInfo is IPersonTrainerClientInfo))
                    {
                        gui.hud.exerciseSelectorPanel.SetActiveMode(false); // Anyway, character is deselected
                    }
                }
            });
        }

        private void OnStartExercise_HUDUpdate(IPersonInfo personInfo, int equipmentId, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            var personId = personInfo.id;
            DelayedInvoke(() =>
            {
                ICharacterActor actor;
                if (Actors.TryGetValue(personId, out actor))
                {
                    personInfo = actor.personInfo;

                    if (personInfo.id == logic.selectedCharacterId)
                    {
                        // Exercises that start or end offline leave the selector as it is, even
                        // for the selected person.
                        if ((flags & (ExerciseFlags.StartsInOffline | ExerciseFlags.EndsInOffline)) == 0)
                        {
                            if ((personInfo is IPersonVisitorInfo) || (personInfo is IPersonTrainerClientInfo))
                            {
                                gui.hud.exerciseSelectorPanel.Hide();
                            }
                        }
                    }
                }
            });
        }

        private void OnSwitchExercise_HUDUpdate(IPersonInfo personInfo, int exerciseAnimation, float speed)
        {
            var personId = personInfo.id;
            DelayedInvoke(() =>
            {
                ICharacterActor actor;
                if (Actors.TryGetValue(personId, out actor))
                {
                    personInfo = actor.personInfo;

                    // Only reacts for the selected person: the selector is hidden for visitors and
                    // trainer clients, and the skip panel is shown again for the new exercise.
                    if (personInfo.id == logic.selectedCharacterId)
                    {
                        if ((personInfo is IPersonVisitorInfo) || (personInfo is IPersonTrainerClientInfo))
                        {
                            gui.hud.exerciseSelectorPanel.Hide();
                        }

                        // Update skip timer
                        if (personInfo.state == PersonState.Workout)
                        {
                            ShowSkipPanel(personInfo);
                        }
                    }
                }
            });
        }

        private void OnEndExercise_HUDUpdate(IPersonInfo personInfo, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            var personId = personInfo.id;
            DelayedInvoke(() =>
            {
                ICharacterActor actor;
                if (Actors.TryGetValue(personId, out actor))
                {
                    personInfo = actor.personInfo;

                    // The skip panel is hidden only when the person whose exercise ended is still
                    // selected.
                    if (personInfo.id == logic.selectedCharacterId)
                    {
                        gui.hud.skipPanel.Hide();
                    }
                }
            });
        }
    }
}
