/*
 * Connects the game's character logic to the scene, turning logic events into actor visuals and
 * turning player input into requests sent back to the logic. Awake creates the cursor objects,
 * hooks floor clicks and the HUD panels, subscribes HUD handlers to the base class's character
 * events and starts a coroutine that runs for the component's lifetime. Handlers bound by event
 * name through BridgeBinder receive selection and exercise changes, and UpdateOverheadUI chooses
 * each actor's overhead icon from its person state, person kind and quest stage. The
 * readyToSkipActors list is shared by the ready-to-skip handler that fills it, the coroutine that
 * reads it, and the destroy and end-exercise overrides that empty it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Core.EventManager;
using Helpers;
using InspectorHelpers;
using Presentation.Facades;
using InteractionData;
using View;
using View.Actors;
using View.Rooms;
using View.UI;
using View.UI.HUD.VisitorPanel;
using View.UI.OverheadUI;
using View.UI.OverheadUI.Components;
using View.UI.OverheadUI.Data;
using View.UI.PopupMessages;
using Access.Providers;
using Logic.Persons.Events;
using Logic.Quests.Juicer;
using Logic.Quests.Visitor;

namespace Presentation.Facades
{
		/// <summary>
		/// Game-scene character manager built on PresentationCharacterManagerBase, whose actors,
		/// logic, gui and provider members it uses throughout.
		/// </summary>
		[DisallowMultipleComponent]
		[AddComponentMenu ("Kingdom/Presentation/Facades/Presentation Character Manager Game")]
		public class PresentationCharacterManagerGame : PresentationCharacterManagerBase
		{
				/// <summary>
				/// Read by casting a CharacterCursorType to int, so slot order must match the
				/// enum's values.
				/// </summary>
				[HeaderAttribute ("Selection cursor settings")]
				[ReorderableList (LabelsEnumType = typeof(CharacterCursorType))]
				[SerializeField]
				protected GameObject[] cursorPrefabs;
				/// <summary>
				/// One instance is created from this prefab and moved under the selected actor's
				/// room object after every accepted move request.
				/// </summary>
				[SerializeField]
				protected GameObject moveDestinationCursorPrefab;
				/// <summary>
				/// Parallel to cursorPrefabs, with a null slot wherever the prefab slot is null;
				/// stays null if cursorPrefabs is null.
				/// </summary>
				GameObject[] instancedCursors;
				GameObject moveDestinationCursorInstance;

				/// <summary>
				/// Used both as the icon's auto-hide delay and as the delay before UpdateOverheadUI
				/// restores the normal icon, so the two end together (2 s by default).
				/// </summary>
				[HeaderAttribute ("Characters setup settings")]
				[TooltipAttribute ("Time (in seconds) after which to hide 'Angry' Overhead UI icons after refusing exercise.")]
				[SerializeField]
				protected float exerciseRefusedAngryIconDisplayTime = 2f;
				/// <summary>
				/// Same double role as the refused time, for the happy icon shown when a pending
				/// exercise starts.
				/// </summary>
				[SerializeField]
				protected float exerciseStartHappyIconDisplayTime = 2f;
				/// <summary>
				/// Poll interval of ReadyToSkipProcessingJob; zero or a negative value makes it
				/// poll every frame.
				/// </summary>
				[SerializeField]
				protected float readyToSkipSwitchingLagTime = 4f;

				/// <summary>
				/// Instantiated once in Awake and reused as the icon of the selected juicer during
				/// a workout, rather than creating a new holder each time.
				/// </summary>
				[HeaderAttribute ("Overhead UI")]
				[SerializeField]
				protected JuicerOrderIcon.Holder juicerOrderIcon = new JuicerOrderIcon.Holder ();

				/// <summary>
				/// Actors waiting to show the timer icon, kept in arrival order; only the first
				/// entry is ever shown by the coroutine.
				/// </summary>
				readonly List<ICharacterActor> readyToSkipActors = new List<ICharacterActor> (32);

				protected void Awake ()
				{
						// Runs the base setup before the additional wiring below.
						base.Awake ();

						// Each cursor is created once, parented under this object without keeping
						// its world pose, and hidden until requested through GetCursorObject.
						if (cursorPrefabs != null) {
								instancedCursors = new GameObject[cursorPrefabs.Length];
								for (int i = 0; i < cursorPrefabs.Length; ++i)
										if (cursorPrefabs [i] != null) {
												instancedCursors [i] = Instantiate (cursorPrefabs [i]);
												instancedCursors [i].transform.SetParent (transform, false);
												instancedCursors [i].SetActive (false);
										}
						}

						if (moveDestinationCursorPrefab != null) {
								moveDestinationCursorInstance = Instantiate (moveDestinationCursorPrefab);
								moveDestinationCursorInstance.transform.SetParent (transform, false);
								moveDestinationCursorInstance.SetActive (false);
						}

						// Floor clicks in the club become move requests for the selected
						// character.
						if (clubInteractionProvider != null) {
								clubInteractionProvider.onFloorPointerClick += OnFloorPointerClick;
						}

						// The visitor panel's claim and kick buttons are routed to this class's
						// handlers.
						HUDVisitorPanel visitorPanel = gui.hud.personPanel.visitor;
						visitorPanel.Init (this);
						gui.hud.sportsmanPanel.Init (this);
						visitorPanel.OnClaimRequest = OnVisitorPanelClaimVisitorQuest;
						visitorPanel.OnKickRequest = KickSelectedVisitor;

						// These HUD handlers fire from the base class's selection and exercise
						// events and defer their work through DelayedInvoke.
						onCharacterSelected += OnCharacterSelected_HUDUpdate;
						onCharacterDeselected += OnCharacterDeselected_HUDUpdate;
						onStartExercise += OnStartExercise_HUDUpdate;
						onSwitchExercise += OnSwitchExercise_HUDUpdate;
						onEndExercise += OnEndExercise_HUDUpdate;
						juicerOrderIcon.Instantiate (null, true);

						// The coroutine loops forever, so it lives as long as this component.
						StartCoroutine (ReadyToSkipProcessingJob ());
				}

				protected void Start ()
				{
						base.Start ();

						// Opening a modal window, or one that hides overhead UI, clears the
						// selection through OnWindowOpened.
						gui.windows.OnWindowOpened_Callback += OnWindowOpened;

						gui.dbgView.btnAddSportsman.onClick.AddListener (this.logic.sportsmen.Debug_CreateSportsman);

						// Tapping the trainer's name opens text input; the OK button passes null,
						// which takes the close branch of OnCharacterNameChanged.
						gui.hud.personPanel.trainer.OnTrainerNameClick = ShowKeyboard;
						gui.hud.personPanel.trainer.TrainerNameOkButton.onClick.AddListener (() => OnCharacterNameChanged (null));
				}

				protected void OnDestroy ()
				{
						base.OnDestroy ();

						// Hides the HUD panels that depend on the current selection before
						// unsubscribing the handlers that drive them.
						gui.hud.skipPanel.Hide ();
						gui.hud.exerciseSelectorPanel.Hide ();
						gui.hud.personPanel.OnCharacterDeselected ();

						onCharacterSelected -= OnCharacterSelected_HUDUpdate;
						onCharacterDeselected -= OnCharacterDeselected_HUDUpdate;
						onStartExercise -= OnStartExercise_HUDUpdate;
						onSwitchExercise -= OnSwitchExercise_HUDUpdate;

						if (clubInteractionProvider != null) {
								clubInteractionProvider.onFloorPointerClick -= OnFloorPointerClick;
						}
				}

				#region ICharacterManager
				/// <summary>
				/// Returns the shared cursor object for the type, or null when the type has no
				/// slot.
				/// </summary>
				public override GameObject GetCursorObject (CharacterCursorType type)
				{
						return GetCursorInstance (type);
				}

				/// <summary>
				/// Each request below is forwarded to the logic and silently ignored while logic is
				/// null.
				/// </summary>
				public override void KickVisitor (int id)
				{
						if (logic != null)
								logic.KickRequest (id);
				}

				public override void ClaimQuest (int id)
				{
						if (logic != null)
								logic.ClaimQuestRequest (id);
				}

				/// <summary>
				/// Returns false without a logic object; otherwise returns what the logic reports
				/// for the request.
				/// </summary>
				public override bool SelectCharacter (int id)
				{
						if (logic != null)
								return logic.SelectCharacterRequest (id);
						return false;
				}

				public override void DeselectCharacter (int id)
				{
						if (logic != null) {
								logic.DeselectCharacterIfSelectedRequest (id);
						}
				}
				#endregion

				#region ILogicCharacterCallbacks
				/// <summary>
				/// Logic-side selection change: toggles the actor's highlight, raises the base
				/// selected or deselected event (which drives the HUD handlers below), focuses the
				/// camera on a newly selected actor and rebuilds its overhead icon, whose front
				/// flag depends on the selected id.
				/// </summary>
				[BridgeBinder.BindBridgeEvent ("CharacterSelectionEvent")]
				void OnCharacterSelectionEvent (int id, bool selected)
				{
						ICharacterActor actor;
						if (actors.TryGetValue (id, out actor)) {
								if (selected) {
										actor.SetSelection (true);
										SendCharacterSelectedEvent (actor.personInfo);
										cameraController.FocusCameraOnWorldPosition (actor.position);
								} else {
										actor.SetSelection (false);
										SendCharacterDeselectedEvent (actor.personInfo);
								}

								UpdateOverheadUI (actor);
						}

						// Runs even when the id has no actor here, so the HUD still reacts to the
						// selection change.
						gui.hud.OnPersonSelection ();
				}

				/// <summary>
				/// Shows a temporary, non-clickable angry icon that fades vertically, stops the
				/// actor and queues one refuse emote; after exerciseRefusedAngryIconDisplayTime the
				/// normal icon is rebuilt.
				/// </summary>
				[BridgeBinder.BindBridgeEvent ("CharacterRefusedExerciseEvent")]
				void OnCharacterRefusedExerciseEvent (int id, int equipmentId, int exerciseId)
				{
						ICharacterActor actor;
						if (actors.TryGetValue (id, out actor)) {
								var overheadIcon = new OverheadIconInstanceHolder<AnimatedActionIcon> (characterOverheadFadingIconPrefab);
								OverheadUIDataCharacter uiDataAngry = new OverheadUIDataCharacter ();
								overheadIcon.icon.autoHideDelay = exerciseRefusedAngryIconDisplayTime;
								uiDataAngry.state = OverheadUIDataCharacter.State.Angry;
								uiDataAngry.ApplyData (overheadIcon.instance);
								// Listeners are cleared so clicking the angry icon does nothing.
								overheadIcon.instance.onClick.RemoveAllListeners ();
								// Icons of the selected character are drawn in front.
								overheadIcon.icon.frontIcon = (id == logic.selectedCharacterId);
								overheadIcon.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;
								actor.SetOverheadUIIcon (overheadIcon, true);

								actor.StopMovement ();
								actor.QueuePlayEmoteAnimation (Data.Person.AnimationSocial.Refuse, 1, true, null);

								StartCoroutine (UpdateOverheadUIAfterDelayJob (id, exerciseRefusedAngryIconDisplayTime));
						}
				}

				[BridgeBinder.BindBridgeEvent ("CharacterReadyToSkipExerciseEvent")]
				void OnCharacterReadyToSkipExerciseEvent (int id, int equipmentId, int exerciseId)
				{
						// Ready-to-skip is not offered while the player's level is 1 or lower.
						if (playerProfileInteractionProvider.level <= 1)
								return;

						ICharacterActor actor;
						if (actors.TryGetValue (id, out actor)) {
								// Only actors whose room name matches the room of type Club are
								// queued; others are ignored.
								if (actor.personInfo.roomName == clubInteractionProvider.GetRoomOfType (Data.Room.RoomType.Club).roomConductor.roomSetupDataInfo.name) {
										readyToSkipActors.Add (actor);
										Debug.LogFormat ("Add actor {0} to ready to skip list", actor.personInfo.name);
								}
						}
				}

				/// <summary>
				/// Same pattern as the refused handler, with a happy icon shown for
				/// exerciseStartHappyIconDisplayTime before the normal icon is rebuilt.
				/// </summary>
				[BridgeBinder.BindBridgeEvent ("CharacterStartPendingExerciseEvent")]
				void OnCharacterStartPendingExerciseEvent (int id, int equipmentId, int exerciseId)
				{
						ICharacterActor actor;
						if (actors.TryGetValue (id, out actor)) {
								var overheadIcon = new OverheadIconInstanceHolder<AnimatedActionIcon> (characterOverheadFadingIconPrefab);

								OverheadUIDataCharacter uiDataSportsman = new OverheadUIDataCharacter ();
								overheadIcon.icon.autoHideDelay = exerciseStartHappyIconDisplayTime;
								uiDataSportsman.state = OverheadUIDataCharacter.State.Happy;
								uiDataSportsman.ApplyData (overheadIcon.instance);
								overheadIcon.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;
								overheadIcon.instance.onClick.RemoveAllListeners ();
								overheadIcon.icon.frontIcon = (id == logic.selectedCharacterId);
								actor.SetOverheadUIIcon (overheadIcon);

								StartCoroutine (UpdateOverheadUIAfterDelayJob (id, exerciseStartHappyIconDisplayTime));
						}
				}

				/// <summary>
				/// Switching or cancelling a pending exercise only needs the overhead icon rebuilt
				/// from the new state.
				/// </summary>
				[BridgeBinder.BindBridgeEvent ("CharacterSwitchPendingExerciseEvent")]
				void OnCharacterSwitchPendingExerciseEvent (int id, int exerciseId)
				{
						UpdateOverheadUI (id);
				}

				[BridgeBinder.BindBridgeEvent ("CharacterCancelPendingExerciseEvent")]
				void OnCharacterCancelPendingExerciseEvent (int id, int equipmentId)
				{
						UpdateOverheadUI (id);
				}
				#endregion

				#region ActorInteractions
				/// <summary>
				/// Character clicks are ignored while a popup window is current; otherwise they
				/// become a selection request.
				/// </summary>
				protected override void OnCharacterClick (int actorId, PointerEventData eventData)
				{
						if (gui.windows.GetCurrentType () == WindowTypes.PopUp)
								return;

						if (logic != null)
								logic.SelectCharacterRequest (actorId);
				}

				/// <summary>
				/// Trainer clients get their own icon prefab; every other person kind uses the
				/// generic one.
				/// </summary>
				OverheadIconInstanceHolder<SingleActionIcon> OverheadIconHolderForPerson (Data.Person.Info.IPersonInfo personInfo)
				{
						if (personInfo is Data.Person.Info.IPersonTrainerClientInfo)
								return new OverheadIconInstanceHolder<SingleActionIcon> (charTrainClientOverheadIconPrefab);
						else
								return new OverheadIconInstanceHolder<SingleActionIcon> (characterOverheadIconPrefab);
				}

				/// <summary>
				/// Rebuilds an actor's overhead icon from its state; each case either removes the
				/// icon, leaves it as it is, or builds a new holder, fills it from an
				/// OverheadUIDataCharacter and attaches it.
				/// </summary>
				protected override void UpdateOverheadUI (ICharacterActor actor)
				{
						Data.Person.Info.IPersonInfo personInfo = actor.personInfo;
						int actorId = actor.id;

						switch (personInfo.state) {
						// Juicers keep their current icon while entering; everyone else loses
						// theirs.
						case Data.Person.PersonState.Entering:
								if (!(personInfo is Data.Person.Info.IPersonJuicerInfo)) {
										actor.RemoveOverheadUIIcon ();
								}
								break;

						case Data.Person.PersonState.Idle:
								// Remove old icon if exists
								actor.RemoveOverheadUIIcon ();

								// Only visitors and trainer clients get a quest icon when idle;
								// with no quest stage the icon stays removed.
								if (personInfo is Data.Person.Info.IPersonVisitorInfo || personInfo is Data.Person.Info.IPersonTrainerClientInfo) {
										Data.Quests.QuestStage? qstage = logic.GetQuestStage (actor.id);
										if (qstage != null) {
												var type = qstage.Value;
												var overheadIcon = OverheadIconHolderForPerson (personInfo);

												OverheadUIDataCharacter uiData = new OverheadUIDataCharacter ();
												// A new quest shows a question mark at level 0.
												if (type == Data.Quests.QuestStage.New) {
														uiData.state = OverheadUIDataCharacter.State.Question;
														uiData.level = 0;
												} else if (type == Data.Quests.QuestStage.Completed) {
														// A completed quest shows BecameSportsmen when its
														// reward turns the visitor into a sportsman, and
														// Gold otherwise, including when no visitor quest is
														// found.
														var questLogic = questsInteractionProvider.GetVisitorQuest (actorId);
														if (questLogic != null && questLogic.reward.rewardType == Logic.Quests.Base.QuestRewardType.BecameSportsmen)
																uiData.state = OverheadUIDataCharacter.State.BecameSportsmen;
														else
																uiData.state = OverheadUIDataCharacter.State.Gold;
												} else if (type == Data.Quests.QuestStage.InProgress) {
														// An in-progress quest shows its current objective:
														// no objective gives Gold, a room objective shows
														// the exercise's icon and tier, a stats objective
														// shows a body-part icon.
														Data.Quests.Visitor.VisitorQuestObjectiveData questStep = logic.GetVisitorQuestCurrentObjectiveData (actor.id);

														if (questStep == null) {
																uiData.state = OverheadUIDataCharacter.State.Gold;
																uiData.level = 0;
														} else if (questStep.type == Data.Quests.Visitor.VisitorQuestType.Room) {
																uiData.state = OverheadUIDataCharacter.State.Desire;
																uiData.actionIcon = questStep.exercise.icon;
																uiData.level = questStep.exercise.tier;
														} else if (questStep.type == Data.Quests.Visitor.VisitorQuestType.Stats) {
																switch (questStep.exerciseType) {
																// An exerciseType without a case leaves the state at
																// its default, while statRemaining and level are
																// still set.
																case Data.ExersiseType.Arms:   
																		uiData.state = OverheadUIDataCharacter.State.Arms;
																		break;
																case Data.ExersiseType.Cardio:
																		uiData.state = OverheadUIDataCharacter.State.Cardio;
																		break;
																case Data.ExersiseType.Legs:
																		uiData.state = OverheadUIDataCharacter.State.Legs;
																		break;
																case Data.ExersiseType.Torso:
																		uiData.state = OverheadUIDataCharacter.State.Torso;
																		break;
																}
																// Remaining iterations, for example a goal of 10
																// with 7 done shows 3.
																uiData.statRemaining = questStep.iterationsGoal - questStep.iterationsDone;
																uiData.level = 0;
														} else {
																// Any other objective type shows the angry state.
																uiData.state = OverheadUIDataCharacter.State.Angry;
														}
												}
												uiData.ApplyData (overheadIcon.instance);

												// Listeners are cleared before adding one, so a
												// click runs OnOverheadUIClickSelectCharacter once.
												overheadIcon.instance.onClick.RemoveAllListeners ();
												overheadIcon.instance.onClick.AddListener (() => OnOverheadUIClickSelectCharacter (actorId));
												overheadIcon.icon.frontIcon = (actorId == logic.selectedCharacterId);
												actor.SetOverheadUIIcon (overheadIcon);
										}
								}
								break;

						// Visitors and trainer clients keep their icon while leaving; all other
						// kinds lose it.
						case Data.Person.PersonState.Leaving:
								if (!(personInfo is Data.Person.Info.IPersonVisitorInfo) && !(personInfo is Data.Person.Info.IPersonTrainerClientInfo)) {
										actor.RemoveOverheadUIIcon ();
								}
								break;

						// After an exercise, visitors and trainer clients show BecameSportsmen or
						// Gold for a completed quest and Complete otherwise; juicers show Gold
						// only for a completed quest; sportsmen always show Complete.
						case Data.Person.PersonState.ExerciseComplete:
								// Remove old icon if exists
								actor.RemoveOverheadUIIcon ();

								if (personInfo is Data.Person.Info.IPersonVisitorInfo || personInfo is Data.Person.Info.IPersonTrainerClientInfo) {
										Data.Quests.QuestStage? qstage = logic.GetQuestStage (actor.id);
										if (qstage != null) {
												var overheadIcon = OverheadIconHolderForPerson (personInfo);

												OverheadUIDataCharacter uiData = new OverheadUIDataCharacter ();
												if (qstage.Value == Data.Quests.QuestStage.Completed) {
														var questLogic = questsInteractionProvider.GetVisitorQuest (actorId);
														if (questLogic != null && questLogic.reward.rewardType == Logic.Quests.Base.QuestRewardType.BecameSportsmen)
																uiData.state = OverheadUIDataCharacter.State.BecameSportsmen;
														else
																uiData.state = OverheadUIDataCharacter.State.Gold;
												} else {
														uiData.state = OverheadUIDataCharacter.State.Complete;
												}
												uiData.ApplyData (overheadIcon.instance);
												overheadIcon.instance.onClick.AddListener (() => OnOverheadUIClickSelectCharacter (actorId));
												overheadIcon.icon.frontIcon = (actorId == logic.selectedCharacterId);
												actor.SetOverheadUIIcon (overheadIcon);
										}
								} else if (personInfo is Data.Person.Info.IPersonJuicerInfo) {
										Data.Quests.QuestStage? qstage = logic.GetQuestStage (actor.id);
										if (qstage != null) {
												if (qstage.Value == Data.Quests.QuestStage.Completed) {
														var overheadIcon = OverheadIconHolderForPerson (personInfo);

														OverheadUIDataCharacter uiData = new OverheadUIDataCharacter ();
														uiData.state = OverheadUIDataCharacter.State.Gold;
														uiData.ApplyData (overheadIcon.instance);
														overheadIcon.instance.onClick.AddListener (() => OnOverheadUIClickSelectCharacter (actorId));
														overheadIcon.icon.frontIcon = (actorId == logic.selectedCharacterId);
														actor.SetOverheadUIIcon (overheadIcon);
												}
										}
								} else if (personInfo is Data.Person.Info.IPersonSportsmanInfo) {
										var overheadIcon = new OverheadIconInstanceHolder<SingleActionIcon> (characterOverheadIconPrefab);

										OverheadUIDataCharacter uiData = new OverheadUIDataCharacter ();
										uiData.state = OverheadUIDataCharacter.State.Complete;
										uiData.ApplyData (overheadIcon.instance);
										overheadIcon.instance.onClick.AddListener (() => OnOverheadUIClickSelectCharacter (actorId));
										overheadIcon.icon.frontIcon = (actorId == logic.selectedCharacterId);
										actor.SetOverheadUIIcon (overheadIcon);
								}
								break;

						// A pending workout leaves the current icon untouched, as does InQueue
						// below.
						case Data.Person.PersonState.WorkoutPending:
								break;

						case Data.Person.PersonState.Workout:
								// During a workout only juicers change icon: the selected juicer
								// shows the shared order icon while the quest is unfinished;
								// others show a question for a new quest or a half-scale Complete
								// icon when ready to complete.
								if (personInfo is Data.Person.Info.IPersonJuicerInfo) {
										actor.RemoveOverheadUIIcon ();

										JuiceQuestLogic questLogic = questsInteractionProvider.GetJuiceQuest (actor.id);
										if (questLogic != null) {
												if (actorId == logic.selectedCharacterId) {
														if (!questLogic.completed) {
																juicerOrderIcon.icon.frontIcon = true;
																actor.SetOverheadUIIcon (juicerOrderIcon);
														}
												} else {
														if (questLogic.isNew) {
																// NEW Quest
																var data = new OverheadUIDataCharacter { state = OverheadUIDataCharacter.State.Question };
																var overheadIcon = OverheadIconHolderForPerson (personInfo);
																data.ApplyData (overheadIcon.instance);
																overheadIcon.icon.frontIcon = false;
																overheadIcon.instance.onClick.AddListener (() => OnOverheadUIClickSelectCharacter (actorId));
																actor.SetOverheadUIIcon (overheadIcon);

														} else if (questLogic.readyToComplete) {
																// Complete Quest
																var data = new OverheadUIDataCharacter { state = OverheadUIDataCharacter.State.Complete };
																var overheadIcon = OverheadIconHolderForPerson (personInfo);
																data.ApplyData (overheadIcon.instance);
																overheadIcon.icon.frontIcon = false;
																overheadIcon.icon.scaleRatio = 0.5f;
																overheadIcon.instance.onClick.AddListener (() => OnOverheadUIClickSelectCharacter (actorId));
																actor.SetOverheadUIIcon (overheadIcon);
														}
												}

												// Placed after the branches above, so a completed
												// quest whose completing exercise is the current
												// workout replaces any icon just set with Gold.
												if (questLogic.completed && questLogic.exerciseCompleteId == personInfo.workoutExercise.id) {
														var data = new OverheadUIDataCharacter { state = OverheadUIDataCharacter.State.Gold };
														var overheadIcon = OverheadIconHolderForPerson (personInfo);
														data.ApplyData (overheadIcon.instance);
														overheadIcon.icon.frontIcon = false;
														overheadIcon.instance.onClick.AddListener (() => OnOverheadUIClickSelectCharacter (actorId));
														actor.SetOverheadUIIcon (overheadIcon);
												}
										}
								}
								break;

						case Data.Person.PersonState.InQueue:
								break;

						// Sentenced persons never show an overhead icon.
						case Data.Person.PersonState.Sentenced:
								actor.RemoveOverheadUIIcon ();
								break;
						}
				}
				#endregion

				/// <summary>
				/// Drops the actor from the ready-to-skip queue before the base destroys it, so the
				/// coroutine never shows an icon on a destroyed actor.
				/// </summary>
				public override void DestroyCharacterRequest (int id)
				{
						ICharacterActor actor;
						if (actors.TryGetValue (id, out actor)) {
								if (readyToSkipActors.Contains (actor)) {
										readyToSkipActors.Remove (actor);
								}
						}

						base.DestroyCharacterRequest (id);
				}

				/// <summary>
				/// The base handles the exercise end first; then the actor leaves the queue,
				/// letting the next queued actor get the timer icon.
				/// </summary>
				public override void EndExerciseRequest (int id, int equipmentId, Data.Exercise exercise, bool skipped)
				{
						base.EndExerciseRequest (id, equipmentId, exercise, skipped);

						ICharacterActor actor;
						if (actors.TryGetValue (id, out actor)) {
								if (readyToSkipActors.Contains (actor)) {
										readyToSkipActors.Remove (actor);
								}
						}
				}

				/// <summary>
				/// A trainer entering is selected automatically and text input opens; ShowKeyboard
				/// reads logic.selectedCharacterId, so the name applies to this trainer only if the
				/// selection has taken effect by then.
				/// </summary>
				protected override void OnTrainerEnter (int id)
				{
						ICharacterActor actor;
						if (actors.TryGetValue (id, out actor)) {
								SelectCharacter (id);
								ShowKeyboard ();
						}
				}

				/// <summary>
				/// Gives the actor a jumping timer icon, always drawn in front, whose click sends a
				/// skip request for that actor, then broadcasts CharacterShowReadyToSkipOverhead
				/// with its person info.
				/// </summary>
				void SetReadyToSkipOverhead (ICharacterActor actor)
				{
						// The id is copied so the click lambda captures an int rather than the
						// actor.
						int actorId = actor.id;
						var overheadIcon = new OverheadIconInstanceHolder<AnimatedActionIcon> (characterOverheadFadingIconPrefab);

						OverheadUIDataCharacter uiData = new OverheadUIDataCharacter { state = OverheadUIDataCharacter.State.Timer };
						uiData.ApplyData (overheadIcon.instance);

						overheadIcon.instance.animationType = AnimatedActionIcon.AnimationType.JumpingTimer;
						overheadIcon.instance.onClick.RemoveAllListeners ();
						overheadIcon.instance.onClick.AddListener (() => {
								logic.SkipExerciseRequest (actorId);
						});
						overheadIcon.icon.frontIcon = true;
						actor.SetOverheadUIIcon (overheadIcon);

						Core.EventSystem.StaticEvent<CharacterShowReadyToSkipOverhead.Delegate, Data.Person.Info.IPersonInfo>.Send (actor.personInfo);
				}

				/// <summary>
				/// Modal windows and windows that hide overhead UI request deselection with
				/// PersonData.InvalidId instead of a specific id.
				/// </summary>
				void OnWindowOpened (bool isModal, bool hideOverheadUI)
				{
						if (isModal || hideOverheadUI)
								logic.DeselectCharacterIfSelectedRequest (Data.Person.PersonData.InvalidId);
				}

				/// <summary>
				/// Moves the selected character to the clicked floor point: ignored under a popup
				/// or without an active room, a room conductor, logic, a selection or an actor for
				/// the selected id.
				/// </summary>
				void OnFloorPointerClick (PointerEventData eventData, string roomName)
				{
						if (gui.windows.GetCurrentType () == WindowTypes.PopUp)
								return;

						IRoomView activeRoomView = clubInteractionProvider.activeRoom;
						if (activeRoomView != null && activeRoomView.roomConductor != null && logic != null && logic.hasSelection) {
								ICharacterActor actor;
								if (actors.TryGetValue (logic.selectedCharacterId, out actor)) {
										// The hit point is projected to the XZ plane and taken
										// relative to the room's origin, for example a hit at
										// (12.4, 0, 7.6) in a room at (10, 0, 5) gives (2.4, 2.6),
										// which is then rounded to room coordinates.
										Vector3 mousePos = eventData.pointerPressRaycast.worldPosition;
										Vector2 roomPos = new Vector2 (activeRoomView.roomObject.transform.position.x, activeRoomView.roomObject.transform.position.z);
										Vector2 wp = new Vector2 (mousePos.x, mousePos.z);
										Vector2 worldPositionOffset = wp - roomPos;

										// The cursor moves only when the logic accepts the move
										// request.
										if (logic.MoveCharacterRequest (logic.selectedCharacterId, activeRoomView.roomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded (worldPositionOffset))) {
												if (moveDestinationCursorInstance != null) {
														Vector3 newPos = new Vector3 (worldPositionOffset.x, 0, worldPositionOffset.y);

														// Deactivating before the move and reactivating
														// after restarts the cursor's OnEnable behaviour at
														// the new spot even when it was already visible.
														moveDestinationCursorInstance.SetActive (false);
														moveDestinationCursorInstance.transform.SetParent (actor.roomConductor.roomObject.transform, false);
														moveDestinationCursorInstance.transform.localPosition = newPos;
														moveDestinationCursorInstance.SetActive (true);
												}
										}
								}
						}
				}

				/// <summary>
				/// Clicking an overhead icon selects the character and claims its quest, unless a
				/// completed visitor quest would turn the visitor into a sportsman with no free
				/// sportsman slot.
				/// </summary>
				void OnOverheadUIClickSelectCharacter (int actorId)
				{
						Logic.Quests.Visitor.VisitorQuestLogic questLogic = questsInteractionProvider.GetVisitorQuest (actorId);
						if (questLogic != null && questLogic.completed) {
								// In that case a confirm window opens: confirming shows the
								// member-limit expansion, cancelling kicks the visitor, and
								// nothing is claimed.
								if (questLogic.reward.rewardType == Logic.Quests.Base.QuestRewardType.BecameSportsmen && !logic.sportsmen.CanAdd ()) {
										// notify user that there will be a kick
										gui.confirmWnd.OnCantAddSportsmen ("idKick");
										gui.confirmWnd.OnConfirm = logic.sportsmen.ShowExpandMemebersLimit;
										gui.confirmWnd.OnCancel = () => { OnKickVisitorById(actorId); };
										return;
								}
						}
						// Characters with no visitor quest also take this path.
						logic.SelectCharacterRequest (actorId);
						logic.ClaimQuestRequest (actorId);
				}

				void OnOverheadUIClickSkipExercise (int actorId)
				{
						logic.SkipExerciseRequest (actorId);
				}

				/// <summary>
				/// Returns null for a type whose index is out of range, or whose prefab slot was
				/// empty.
				/// </summary>
				GameObject GetCursorInstance (CharacterCursorType type)
				{
						int index = (int)type;
						if (index >= 0 && index < instancedCursors.Length) {
								return instancedCursors [index];
						}
						return null;
				}

				/// <summary>
				/// Selects first because KickSelectedVisitor acts on the current selection.
				/// </summary>
				void OnKickVisitorById (int id)
				{
						logic.SelectCharacterRequest (id);
						KickSelectedVisitor ();
				}

				/// <summary>
				/// The selected id is captured when the dialog opens, so confirming kicks that
				/// character even if the selection changes meanwhile; with InvalidId confirming
				/// does nothing.
				/// </summary>
				void KickSelectedVisitor ()
				{
						int selectedCharId = characterInteractionProvider.selectedCharacterId;
						gui.confirmWnd.OnCustom (Data.Loc.Get ("confirmSkipVisitorHeader"), Data.Loc.Get ("confirmSkipVisitorMessage"), null, true, null, -1);
						gui.confirmWnd.OnConfirm = () => {
								if (selectedCharId != Data.Person.PersonData.InvalidId)
										characterInteractionProvider.KickVisitor (selectedCharId);
						};
				}

				/// <summary>
				/// Claims the quest of the selected character, doing nothing with no selection.
				/// </summary>
				void OnVisitorPanelClaimVisitorQuest ()
				{
						if (logic.selectedCharacterId != Data.Person.PersonData.InvalidId)
								logic.ClaimQuestRequest (logic.selectedCharacterId);
				}

				/// <summary>
				/// Each tick the first queued actor gets the timer icon, but only when no queued
				/// actor shows a visible overhead icon; with the default 4 s lag, a newly queued
				/// actor waits up to 4 s after the others' icons hide.
				/// </summary>
				IEnumerator ReadyToSkipProcessingJob ()
				{
						while (true) {
								// Give priority to processing this actors. When there are no in all skippable actors then process readyToSkipActors
								if (readyToSkipActors.Any () && readyToSkipActors.All (i => i.overheadUIIcon == null || !i.overheadUIIcon.visible)) {
										SetReadyToSkipOverhead (readyToSkipActors [0]);
								}

								if (readyToSkipSwitchingLagTime > 0)
										yield return new WaitForSeconds (readyToSkipSwitchingLagTime);
								else
										yield return null;
						}
				}

				#region HUD
				/// <summary>
				/// Juicers get the skip panel only when their quest is Completed and their current
				/// workout is the quest's exercise; every other person kind always gets it.
				/// </summary>
				void ShowSkipPanel (Data.Person.Info.IPersonInfo personInfo)
				{
						bool isValidExercise = false;
						if (personInfo is Data.Person.Info.IPersonJuicerInfo) {
								Data.Quests.QuestStage? qstage = logic.GetQuestStage (personInfo.id);
								if (qstage != null && qstage.Value == Data.Quests.QuestStage.Completed) {
										JuiceQuestLogic juiceQuestLogic = questsInteractionProvider.GetJuiceQuest (personInfo.id);
										if (juiceQuestLogic != null && personInfo.workoutExercise != null && personInfo.workoutExercise.id == juiceQuestLogic.exerciseId) {
												isValidExercise = true;
										}
								}
						} else {
								isValidExercise = true;
						}

						if (isValidExercise) {
								// Interrupt type and id are read once here, so the panel's
								// callbacks use the values from when it was opened.
								var interrupt = personInfo.workoutExercise.interruptType;
								int personId = personInfo.id;

								// The cost callback returns -1 for uninterruptable exercises, 0
								// for free ones or while the tutorial runs, and a dynamic price
								// from the remaining seconds otherwise.
								gui.hud.skipPanel.Display (System.TimeSpan.FromSeconds (personInfo.exerciseTotalTime), personInfo.exerciseEndTime, (totalSeconds) => {
										switch (interrupt) {
										case Data.Exercise.InterruptType.Uninterruptable:
												return -1;
										case Data.Exercise.InterruptType.ForBucks:
												return questsInteractionProvider.isTutorialRunning ? 0 : Core.DynamicPrice.GetSkipCost (totalSeconds);
										case Data.Exercise.InterruptType.ForBucksNoFree:
												return questsInteractionProvider.isTutorialRunning ? 0 : Core.DynamicPrice.GetSkipCostNoFree (totalSeconds);
										case Data.Exercise.InterruptType.ForFree:
												return 0;
										default:
												return 0;
										}
								}, () => {
										OnOverheadUIClickSkipExercise (personId);
								}, () => {
										// Returns true once a different character is selected.
										return logic.selectedCharacterId != personId;
								}, null, (personInfo is Data.Person.Info.IPersonJuicerInfo) ? Data.Loc.Get ("idEating") : Data.Loc.Get ("idDoingExercise"));
						}
				}

				/// <summary>
				/// Deferred through DelayedInvoke; an idle visitor or trainer client gets the
				/// exercise selector in a mode set by whether it is controllable, a busy one hides
				/// it, and any person in a workout gets the skip panel.
				/// </summary>
				void OnCharacterSelected_HUDUpdate (Data.Person.Info.IPersonInfo personInfo)
				{
						DelayedInvoke (delegate {
								if ((personInfo is Data.Person.Info.IPersonVisitorInfo || personInfo is Data.Person.Info.IPersonTrainerClientInfo)) {
										if (personInfo.state == Data.Person.PersonState.Idle) {
												gui.hud.exerciseSelectorPanel.SetActiveMode (personInfo.isControllable);
										} else {
												gui.hud.exerciseSelectorPanel.Hide ();
										}
								}

								if (personInfo.state == Data.Person.PersonState.Workout) {
										ShowSkipPanel (personInfo);
								}
						});
				}

				/// <summary>
				/// Deselecting a visitor or trainer client turns the exercise selector's active
				/// mode off.
				/// </summary>
				void OnCharacterDeselected_HUDUpdate (Data.Person.Info.IPersonInfo personInfo)
				{
						DelayedInvoke (delegate {
								if ((personInfo is Data.Person.Info.IPersonVisitorInfo || personInfo is Data.Person.Info.IPersonTrainerClientInfo)) {
										gui.hud.exerciseSelectorPanel.SetActiveMode (false);
								}
						});
				}

				/// <summary>
				/// When the selected visitor or trainer client starts an exercise, the exercise
				/// selector is hidden.
				/// </summary>
				void OnStartExercise_HUDUpdate (Data.Person.Info.IPersonInfo personInfo, int equipmentId, int exerciseAnimation, float speed)
				{
						DelayedInvoke (delegate {
								if (personInfo.id == logic.selectedCharacterId) {
										if (personInfo is Data.Person.Info.IPersonVisitorInfo || personInfo is Data.Person.Info.IPersonTrainerClientInfo) {
												gui.hud.exerciseSelectorPanel.Hide ();
										}
								}
						});
				}

				/// <summary>
				/// On a switch of the selected character's exercise, visitors and trainer clients
				/// hide the selector and a person still in a workout gets a refreshed skip panel.
				/// </summary>
				void OnSwitchExercise_HUDUpdate (Data.Person.Info.IPersonInfo personInfo, int exerciseAnimation, float speed)
				{
						DelayedInvoke (delegate {
								if (personInfo.id == logic.selectedCharacterId) {
										if (personInfo is Data.Person.Info.IPersonVisitorInfo || personInfo is Data.Person.Info.IPersonTrainerClientInfo) {
												gui.hud.exerciseSelectorPanel.Hide ();
										}
										if (personInfo.state == Data.Person.PersonState.Workout) {
												ShowSkipPanel (personInfo);
										}
								}
						});
				}

				/// <summary>
				/// The skip panel is hidden only when the selected character's exercise ended by
				/// being skipped.
				/// </summary>
				void OnEndExercise_HUDUpdate (Data.Person.Info.IPersonInfo personInfo, int equipmentId, Data.Exercise exercise, bool skipped)
				{
						DelayedInvoke (delegate {
								if (personInfo.id == logic.selectedCharacterId && skipped) {
										gui.hud.skipPanel.Hide ();
								}
						});
				}
				#endregion

				// TRAINER
				void OnCharacterNameChanged (string data)
				{
						// A non-null string from the text input renames the selected character and
						// updates the trainer panel; null, sent by the OK button, only leaves
						// input mode and hides the tutorial highlight.
						if (data != null) {
								logic.SetPersonName (logic.selectedCharacterId, data);

								gui.hud.personPanel.trainer.personName = data;
								gui.hud.personPanel.trainer.OnNameChanged ();
						} else {
								gui.tutorialMsg.HideRect ();
								gui.hud.personPanel.trainer.SetInputMode (false);
						}
				}

				/// <summary>
				/// Requires an actor for the selected id; highlights the OK button, switches the
				/// trainer panel to input mode and opens text input prefilled with the current
				/// name, which reports back to OnCharacterNameChanged.
				/// </summary>
				void ShowKeyboard ()
				{
						ICharacterActor actor;
						if (actors.TryGetValue (logic.selectedCharacterId, out actor)) {

								gui.tutorialMsg.ShowRectAt (gui.hud.personPanel.trainer.TrainerNameOkButton.transform as RectTransform);
								gui.hud.personPanel.trainer.SetInputMode (true);

								InputHelper._instance.ShowInput (actor.personInfo.name, OnCharacterNameChanged);
						}
				}
		}
}
