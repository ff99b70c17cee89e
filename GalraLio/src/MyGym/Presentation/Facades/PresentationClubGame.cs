/*
 * Connects the room logic to the room views and GUI so players can unlock rooms and expand them.
 * Room views raise requests such as transition, unlock, prepare-expand and start-expand. The
 * handlers check edit mode, tutorials, player level, costs and unlock timers through the logic,
 * then show the unlock panel, the buy panel or a confirm window. When the logic reports a changed
 * expand availability or a finished unlock, each view gets a new state or moves to its unlocked
 * form. A room that is being prepared for expansion is held in one field and is cancelled whenever
 * any room is activated or deactivated.
 */
using UnityEngine;
using GalraLio.MyGym.Core.Audio;
using GalraLio.MyGym.Core.Errors;
using GalraLio.MyGym.Core.Strange.Interfaces;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer.Errors;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Controllers;
using GalraLio.MyGym.Logic.Navigation;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.Presentation.Interfaces;
using GalraLio.MyGym.View.Controllers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.View.Memento;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine.EventSystems;
using Timer = GalraLio.MyGym.Core.Timer;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Game")]
    [DisallowMultipleComponent]
    public class PresentationClubGame : PresentationClubBase
    {
        public LayerMask expandPreparationRaycastMask;
        /// <summary>
        /// Camera raycaster mask saved for later restore; null means there is nothing to put back.
        /// </summary>
        protected LayerMask? originalRaycasterMask;
        /// <summary>
        /// Room view that has accepted a prepare-to-expand request and not yet started or been
        /// cancelled; null when no room is preparing.
        /// </summary>
        protected IRoomView currentExpandPrepareRoom;
        
        #region INJECTION
        [Inject]
        public BackButtonClicked BackButtonClicked { get; set; }
        #endregion

        #region PUBLIC_METHODS
        #region Logic

        /// <summary>
        /// Chains to the base subscription, then adds the expand-availability and unlock-complete
        /// handlers; Unsubscribe must remove the same two so the logic holds no reference after
        /// teardown.
        /// </summary>
        public override void Subscribe(ILogicRoomManager logic)
        {
            base.Subscribe(logic);

            logic.onRoomsExpandAvailabilityUpdatedEvent += OnRoomsExpandAvailabilityUpdatedEvent;
            logic.onRoomUnlockCompleteEvent += OnRoomUnlockCompleteEvent;
        }

        public override void Unsubscribe(ILogicRoomManager logic)
        {
            base.Unsubscribe(logic);

            logic.onRoomsExpandAvailabilityUpdatedEvent -= OnRoomsExpandAvailabilityUpdatedEvent;
            logic.onRoomUnlockCompleteEvent -= OnRoomUnlockCompleteEvent;
        }
        #endregion
        #endregion

        #region PROTECTED_METHODS
        #region MonoBehaviour

        /// <summary>
        /// Base.Start runs first because the loop reads the rooms dictionary it fills. Every room
        /// view's request events are routed to this facade, and the static level-up and lane-quest
        /// events are hooked here and released in OnDestroy.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            foreach (IRoomView roomView in rooms.Values)
            {
                roomView.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;
                roomView.roomUnlockRequest += OnRoomUnlockRequest;
                roomView.startExpandRequest += OnStartExpandRequest;
                roomView.prepareToExpandRequest += OnPrepareToExpandRequest;
                roomView.onCannotExpand += OnCannotExpand;
            }

            LevelUpEvent.Event += OnLevelUp;
            LaneQuestClaimedEvent.Event += LaneQuestClaimed;
        }

        /// <summary>
        /// Mirrors Start handler for handler, so views and the static events stop calling into a
        /// destroyed component.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            foreach (IRoomView roomView in rooms.Values)
            {
                roomView.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
                roomView.roomUnlockRequest -= OnRoomUnlockRequest;
                roomView.startExpandRequest -= OnStartExpandRequest;
                roomView.prepareToExpandRequest -= OnPrepareToExpandRequest;
                roomView.onCannotExpand -= OnCannotExpand;
            }

            LevelUpEvent.Event -= OnLevelUp;
            LaneQuestClaimedEvent.Event -= LaneQuestClaimed;
        }
        #endregion

        #region Gyms
        /// <summary>
        /// Timer variant of the unlock panel, shown while an unlock is counting down. Both
        /// overloads send the panel's button press to OnGymUnlockPressed, which decides between
        /// starting and completing the unlock.
        /// </summary>
        public override void ShowGymUnlockMessage(string title, string message, string roomName, Timer.TimerFloat timer)
        {
            var gymUnlockViewData = new GymUnlockViewData(roomName, title, message, timer);

            gui.gymUnlock.UpdateView(gymUnlockViewData, OnGymUnlockPressed);
            gui.gymUnlock.Show();
        }

        /// <summary>
        /// Cost variant of the unlock panel, shown before an unlock has started; the profile
        /// provider is passed so the view can compare the cost against the player's resources.
        /// </summary>
        public override void ShowGymUnlockMessage(string title, string message, string roomName, Data.Cost cost)
        {
            var gymUnlockViewData = new GymUnlockViewData(roomName, title, message, cost,
                playerProfileInteractionProvider);

            gui.gymUnlock.UpdateView(gymUnlockViewData, OnGymUnlockPressed);
            gui.gymUnlock.Show();
        }
        #endregion
        #region Room Events

        /// <summary>
        /// Any expand preparation is cancelled before the base handler runs, so the raycaster mask
        /// and HUD are restored while the room is still known.
        /// </summary>
        protected override void OnRoomDeactivatedEvent(string roomName)
        {
            CancelExpandPrepare();
            base.OnRoomDeactivatedEvent(roomName);

            IRoomView roomView;
            if (rooms.TryGetValue(roomName, out roomView))
            {
                // Leaving a known room clears the HUD mode. The default window is reopened unless
                // the buy-with-resources window is showing, so an open purchase stays on screen.
                gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.None);

                if (gui.windows.GetCurrentType() != WindowTypes.BuyWithResources)
                {
                    gui.windows.OnShowDefault();
                }
            }
        }

        /// <summary>
        /// Picks the HUD mode from the room's configured type; room types outside the three listed
        /// cases leave the HUD mode unchanged.
        /// </summary>
        protected override void OnRoomActivatedEvent(string roomName)
        {
            CancelExpandPrepare();
            base.OnRoomActivatedEvent(roomName);

            IRoomView roomView;
            if (rooms.TryGetValue(roomName, out roomView))
            {
                RoomType type = roomView.roomConductor.roomSetupDataInfo.roomType;
                switch (type)
                {
                    case RoomType.SportClub:
                        gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.SportClub);
                        break;
                    case RoomType.Club:
                        gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Club);
                        break;
                    case RoomType.JuiceBar:
                        gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.JuiceBar);
                        break;
                }
            }
        }
        #endregion

        #region Expand
        /// <summary>
        /// Recomputes every room's expand badge from the logic. A running unlock timer gives
        /// ExpandPending with its remaining seconds (30 s left gives ExpandPending, 30), and a
        /// finished timer gives ExpandComplete. With no timer, a stage-0 room is available only if
        /// its next unlock level is positive and reached (level 6 against 5 gives ExpandAvailable).
        /// A later stage is available whenever an expand cost exists. Every other case stays None
        /// with 0 seconds.
        /// </summary>
        private void OnRoomsExpandAvailabilityUpdatedEvent()
        {
            foreach (var pair in rooms)
            {
                ExpandAvailabilityState state = ExpandAvailabilityState.None;
                float timeToExpandComplete = 0;

                Timer.TimerFloat roomUnlockTimer = logic.GetUnlockTimer(pair.Key);
                if (roomUnlockTimer != null)
                {
                    if (roomUnlockTimer.secondsToFinish <= 0f)
                    {
                        state = ExpandAvailabilityState.ExpandComplete;
                    }
                    else
                    {
                        state = ExpandAvailabilityState.ExpandPending;
                        timeToExpandComplete = roomUnlockTimer.secondsToFinish;
                    }
                }
                else
                {
                    int currentRoomStage = logic.GetRoomExpandStage(pair.Key);
                    if (currentRoomStage == 0)
                    {
                        int forFirstRequirementLevel = logic.GetNextExpandUnlockLevel(pair.Key);
                        if (forFirstRequirementLevel > 0 && playerProfileInteractionProvider.level >= forFirstRequirementLevel)
                            state = ExpandAvailabilityState.ExpandAvailable;
                    }
                    else
                    {
                        // If cost is fulfilled, we have state to expand
                        Data.Cost cost = logic.GetExpandCost(pair.Key);
                        if (cost != null)
                            state = ExpandAvailabilityState.ExpandAvailable;
                    }
                }

                pair.Value.SetExpandAvailableState(state, timeToExpandComplete);
            }
        }

        /// <summary>
        /// An unlocked room that is a candidate but not yet active is activated through the logic;
        /// otherwise its view, if found, plays the unlocked transition.
        /// </summary>
        private void OnRoomUnlockCompleteEvent(string roomName)
        {
            if (_activeRoomName != roomName && activeRoomCandidates.Contains(roomName))
            {
                logic.ActivateRoomRequest(roomName);
            }
            else
            {
                IRoomView roomView;
                if (rooms.TryGetValue(roomName, out roomView))
                {
                    roomView.TransitionToUnlockedRoom();
                }
            }
        }

        /// <summary>
        /// Leaves expand-preparation mode by showing the full HUD, turning off edit mode and
        /// restoring overhead UI. If a mask was saved, it is written back to the main camera's
        /// PhysicsRaycaster and then cleared, so a later call does not restore it again.
        /// </summary>
        private void EndExpandPrepareState()
        {
            gui.hud.ShowAll(true);
            gui.windows.states.inEditMode = false;

            OverheadUIManager.instance.SetDefaultDisplayMode(true);

            if (originalRaycasterMask != null)
            {
                PhysicsRaycaster camRaycaster = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
                if (camRaycaster != null)
                {
                    camRaycaster.eventMask = originalRaycasterMask.Value;
                }
                originalRaycasterMask = null;
            }
        }

        /// <summary>
        /// Opens the buy panel for the next expansion, but only for BlockGrid or SideBySide rooms
        /// whose size at the current expand stage is positive. The purchase callback goes to
        /// BuyExpand, and closing the panel by hand ends the view's expand state.
        /// </summary>
        private void ShowExpandConfirm(string roomName, Data.Cost cost, int blockIndex)
        {
            IRoomView roomView;
            if (rooms.TryGetValue(roomName, out roomView))
            {
                if (roomView.roomConductor.roomSetupDataInfo.roomExpandMode == RoomExpandMode.BlockGrid ||
                    roomView.roomConductor.roomSetupDataInfo.roomExpandMode == RoomExpandMode.SideBySide)
                {
                    int newRoomSize = logic.GetRoomSizeInCells(roomName, logic.GetRoomExpandStage(roomName));

                    // process only if expanding is available
                    if (newRoomSize > 0)
                    {
                        BuyWithResourcesView buyWithResourcesView = PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, cost, delegate
                        {
                            BuyExpand(roomView, roomName, blockIndex);
                        });

                        if (buyWithResourcesView != null)
                        {
                            // The panel may be null when the helper did not open it; only then are
                            // its header, the isolated expand section with new size and style
                            // reward, and the button prefix left unfilled.
                            buyWithResourcesView.header = Data.Loc.Get("expandHeader");
                            buyWithResourcesView.OnClosedByUserClick_Callback = roomView.ExpandEnded;
                            UIGenericView expandPanel = buyWithResourcesView.IsolateHeader("expandGym");
                            int newStyle = logic.roomCapacity.GetStylePointsNextExpandLevel(roomName);
                            expandPanel.SetText("newSize", newRoomSize.ToString());
                            expandPanel.SetText("newStyle", newStyle.ToString());
                            expandPanel.SetText("expandNewGymSize", Data.Loc.Get("expandNewGymSize"));
                            expandPanel.SetText("expandStyleReward", Data.Loc.Get("expandStyleReward"));
                            buyWithResourcesView.actionButtonPrefixText = Data.Loc.Get("idExpand");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the buy panel after a successful expand; on failure the view leaves its expand
        /// state instead, and the panel stays open.
        /// </summary>
        private void BuyExpand(IRoomView room, string roomName, int blockIndex)
        {
            if (OnExpandConfirmed(roomName, blockIndex))
            {
                gui.buyWithResources.Hide();
            }
            else
            {
                room.ExpandEnded();
            }
        }

        /// <summary>
        /// Shown only outside edit mode. The level passed is the next unlock level of the room
        /// named "Club", whichever room raised the event.
        /// </summary>
        private void OnCannotExpand()
        {
            if (!logic.isEditMode)
            {
                gui.confirmWnd.OnCantExpandConfirm(logic.GetNextExpandUnlockLevel("Club"));
            }
        }

        /// <summary>
        /// The field is cleared before EndExpandPrepareState and ExpandEnded run, so a second call
        /// finds nothing to cancel. With no room preparing, the method does nothing.
        /// </summary>
        private void CancelExpandPrepare()
        {
            if (currentExpandPrepareRoom != null)
            {
                IRoomView roomView = currentExpandPrepareRoom;
                currentExpandPrepareRoom = null;
                EndExpandPrepareState();
                roomView.ExpandEnded();
            }
        }

        /// <summary>
        /// Returns true to let the view enter preparation, storing it as the preparing room. Any
        /// selected character is deselected first so a selection does not stay active during the
        /// expand. Edit mode or an unknown room refuses the request.
        /// </summary>
        private bool OnPrepareToExpandRequest(string roomName)
        {
            IRoomView roomView;
            if (!logic.isEditMode && rooms.TryGetValue(roomName, out roomView))
            {
                currentExpandPrepareRoom = roomView;

                if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
                    characterInteractionProvider.DeselectCharacter(characterInteractionProvider.selectedCharacterId);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Preparation always ends here, even if the start is then refused. A null cost means the
        /// room cannot expand now, and the player is told the next unlock level. With a cost, the
        /// view checks the X/Y availability and the chosen block before the buy panel is shown.
        /// </summary>
        private void OnStartExpandRequest(string roomName, int blockIndex)
        {
            currentExpandPrepareRoom = null;
            EndExpandPrepareState();

            IRoomView roomView;
            if (!logic.isEditMode && rooms.TryGetValue(roomName, out roomView))
            {
                Data.Cost cost = logic.GetExpandCost(roomName);

                bool isExpansionAvailableByX = logic.CanExpandX(roomName);
                bool isExpansionAvailableByY = logic.CanExpandY(roomName);

                if (cost != null)
                {
                    if (roomView.CheckForExpandStart(isExpansionAvailableByX, isExpansionAvailableByY, blockIndex))
                        ShowExpandConfirm(roomName, cost, blockIndex);
                }
                else if (!logic.isEditMode)
                {
                    gui.confirmWnd.OnCantExpandConfirm(logic.GetNextExpandUnlockLevel(roomName));
                }
            }
        }

        /// <summary>
        /// Asks the logic to expand the room at the given block. On success the HUD goes to Club
        /// mode, the view rebuilds its expansion and style is recalculated. A refused request ends
        /// the view's expand state and returns false, as does an unknown room.
        /// </summary>
        private bool OnExpandConfirmed(string roomName, int blockIndex)
        {
            IRoomView roomView;
            if (rooms.TryGetValue(roomName, out roomView))
            {
                if (logic.TryExpandRequest(roomName, blockIndex))
                {
                    gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Club);
                    roomView.UpdateExpand();
                    UpdateStyle();

                    return true;
                }
                else
                {
                    roomView.ExpandEnded();
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Returns whether a view may move into a room. A running tutorial blocks it, and a room
        /// already past stage 0 passes with no further checks.
        /// </summary>
        private bool OnTransitionToRoomCheckRequest(string roomName)
        {
            if (questsInteractionProvider.isTutorialRunning)
                return false;

            if (logic.GetRoomExpandStage(roomName) > 0)
                return true; // no checks for already unlocked gym/club

            IRoomView view;
            // Before gym 1 expanded, ignore clicking to gym icons
            if (rooms.TryGetValue(roomName, out view))
            {
                int unlockRequirementLevel = logic.GetNextExpandUnlockLevel(roomName);
                // A negative requirement is treated as "no unlock level defined", and the
                // transition is refused.
                if (unlockRequirementLevel < 0)
                    return false;
                
                if (playerProfileInteractionProvider.level >= unlockRequirementLevel)
                {
                    // With the level reached, only a finished unlock timer lets the transition
                    // through, and then its result is whether the logic completed the unlock. A
                    // missing or running timer falls through to false.
                    Timer.TimerFloat roomUnlockTimer = logic.GetUnlockTimer(roomName);
                    if (roomUnlockTimer != null && roomUnlockTimer.secondsToFinish <= 0f)
                    {
                        return logic.CompleteUnlockRequest(roomName);
                    }
                }
                else if (!logic.isEditMode)
                {
                    // if player can unlock this gym but haven't clicked new gym icon yet, show hint about it
                    if (playerProfileInteractionProvider.level >= unlockRequirementLevel)
                    {
                        view.ShowLockedView(
                            Data.Loc.Get(
                                $"unlock{roomName}AvailableMessage"));
                    }
                    else if(!logic.isAnyTutorialRunning)
                    {
                        // Below the required level and outside edit mode, the locked view shows
                        // the localized level requirement unless a tutorial is running.
                        view.ShowLockedView(
                            Data.Loc.Get(
                                $"unlock{roomName}Message", unlockRequirementLevel));
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles a view's request to unlock or expand to a stage. Tutorials stop it at once, and
        /// rooms missing from the dictionary fall outside the mode check and do nothing.
        /// </summary>
        private void OnRoomUnlockRequest(string roomName, int desiredExpandStage)
        {
            if (questsInteractionProvider.isTutorialRunning)
                return;

            IRoomView roomView;

            // Buy is forbidden for side-by side gyms
            if (rooms.TryGetValue(roomName, out roomView) && roomView.roomConductor.roomSetupDataInfo.roomExpandMode == RoomExpandMode.BlockGrid ||
                rooms.TryGetValue(roomName, out roomView) && roomView.roomConductor.roomSetupDataInfo.roomExpandMode == RoomExpandMode.Linear)
            {
                int unlockRequirementLevel = logic.GetNextExpandUnlockLevel(roomName);               
                // A negative next level means the stage cannot be unlocked at all; a confirm
                // window shows the stage's unavailable message with the level reported for that
                // stage.
                if (unlockRequirementLevel < 0)
                {
                    gui.confirmWnd.OnCustom(
                        Data.Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"),
                        Data.Loc.Get($"unlock{roomName}Room{desiredExpandStage}InavailableMessage", logic.GetExpandUnlockLevel(roomName, desiredExpandStage)),
                        null, false, null, -1, null);
                    return;
                }

                int currentRoomStage = logic.GetRoomExpandStage(roomName);

                // A negative desired stage means "the next one": at stage 2, -1 becomes 3.
                if (desiredExpandStage < 0)
                {
                    desiredExpandStage = currentRoomStage + 1;
                }
                
                // Only the next stage can be bought. At stage 2, a request for stage 3 with the
                // level reached proceeds, while a request for 4 falls to the else branch below.
                if (playerProfileInteractionProvider.level >= unlockRequirementLevel && desiredExpandStage <= currentRoomStage + 1)
                {
                    Data.Cost cost = logic.GetExpandCost(roomName);
                    // No cost means nothing can be bought right now, and the request is dropped
                    // silently.
                    if (cost == null)
                        return;

                    Timer.TimerFloat roomUnlockTimer = logic.GetUnlockTimer(roomName);
                    // No timer yet means the unlock has not started, so the cost panel is offered.
                    // Stage 0 uses the room-level texts and later stages use per-stage texts. Edit
                    // mode shows nothing.
                    if (roomUnlockTimer == null)
                    {
                        if (!logic.isEditMode)
                        {
                            if (currentRoomStage == 0)
                            {
                                ShowGymUnlockMessage(Data.Loc.Get($"unlock{roomName}Header"),
                                    Data.Loc.Get($"unlock{roomName}AvailableMessage"),
                                    roomName, cost);
                            }
                            else
                            {
                                ShowGymUnlockMessage(Data.Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"),
                                    Data.Loc.Get($"unlock{roomName}Room{desiredExpandStage}Message"),
                                    roomName, cost);
                            }
                        }
                    }
                    else
                    {
                        // A finished timer completes the unlock and hides the panel, even in edit
                        // mode; a running one shows the waiting panel with the timer.
                        if (roomUnlockTimer.secondsToFinish <= 0f)
                        {
                            logic.CompleteUnlockRequest(roomName);

                            gui.gymUnlock.Hide();
                        }
                        else if (!logic.isEditMode)
                        {
                            if (currentRoomStage == 0)
                            {
                                ShowGymUnlockMessage(Data.Loc.Get($"unlock{roomName}Header"),
                                    Data.Loc.Get($"unlock{roomName}Waiting"),
                                    roomName, roomUnlockTimer);
                            }
                            else
                            {
                                ShowGymUnlockMessage(Data.Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"),
                                    Data.Loc.Get($"unlock{roomName}Room{desiredExpandStage}WaitMessage"),
                                    roomName, roomUnlockTimer);
                            }
                        }
                    }
                }
                else if (!logic.isEditMode)
                {
                    // For a locked room, the locked view shows either that it is now available or,
                    // outside tutorials, the required level.
                    if (currentRoomStage == 0)
                    {
                        if (playerProfileInteractionProvider.level >= unlockRequirementLevel)
                        {
                            roomView.ShowLockedView(Data.Loc.Get($"unlock{roomName}AvailableMessage"));
                        }
                        else if(!logic.isAnyTutorialRunning)
                        {
                            roomView.ShowLockedView(Data.Loc.Get($"unlock{roomName}Message", unlockRequirementLevel));
                        }
                    }
                    else
                    {
                        // For later stages, a stage with no positive unlock level gets a fixed
                        // unavailable message, and otherwise the room's own one. The window
                        // receives the level value.
                        int levelToUnlock = logic.GetExpandUnlockLevel(roomName, desiredExpandStage);
                        string message = levelToUnlock <= 0 ? Data.Loc.Get($"unlockSportClubRoom4InavailableMessage") : Data.Loc.Get($"unlock{roomName}RoomInavailableMessage");

                        gui.confirmWnd.OnCustom(
                            Data.Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"),
                            message,
                            null, false, null, levelToUnlock, null);
                    }
                }
            }
        }

        /// <summary>
        /// Button handler for the unlock panel. With no timer it starts the unlock. If the logic
        /// then reports a timer, the panel switches to the waiting text. The stage number in the
        /// text is read before the request, so at stage 1 it shows stage 2. If no timer appears,
        /// the unlock finished at once: the panel hides and the view transitions.
        /// </summary>
        private void OnGymUnlockPressed(string roomName)
        {
            IRoomView roomView;
            if (rooms.TryGetValue(roomName, out roomView))
            {
                Timer.TimerFloat roomUnlockTimer = logic.GetUnlockTimer(roomName);
                int currentRoomStage = logic.GetRoomExpandStage(roomName);

                if (roomUnlockTimer == null)
                {
                    if (logic.TryUnlockRequest(roomName))
                    {
                        roomUnlockTimer = logic.GetUnlockTimer(roomName);
                        if (roomUnlockTimer != null)
                        {
                            if (currentRoomStage == 0)
                                ShowGymUnlockMessage(Data.Loc.Get($"unlock{roomName}Header"),
                                    Data.Loc.Get($"unlock{roomName}Waiting"),
                                    roomName, roomUnlockTimer);
                            else
                                ShowGymUnlockMessage(Data.Loc.Get($"unlock{roomName}Room{currentRoomStage + 1}Header"),
                                    Data.Loc.Get($"unlock{roomName}Room{currentRoomStage + 1}Message"),
                                    roomName, roomUnlockTimer);
                        }
                        else
                        {
                            gui.gymUnlock.Hide();

                            roomView.TransitionToUnlockedRoom();
                        }
                    }
                }
                else
                {
                    // A timer already exists, so the press asks the logic to complete the unlock,
                    // and the panel hides only if that succeeds.
                    if (logic.CompleteUnlockRequest(roomName))
                    {
                        gui.gymUnlock.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Style depends on the player's level, so it is recalculated on every level-up.
        /// </summary>
        private void OnLevelUp(int level)
        {
            UpdateStyle();
        }

        private void LaneQuestClaimed(LaneQuestLogic laneQuestLogic, int i)
        {
        }
        #endregion
    }
}
