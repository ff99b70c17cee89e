/*
 * Drives the in-game room UI from two sources: room-manager logic events and requests raised by
 * each room view. For each request it decides whether to allow entering a room, show a locked or
 * unlock window, or run an expansion purchase. `Subscribe`/`Unsubscribe` pair the logic events,
 * and `Start`/`OnDestroy` pair the room-view events. Expansion runs in steps: a prepare request
 * records `currentExpandPrepareRoom`, a start request clears it and opens a buy window, and
 * confirmation calls `TryExpandRequest`. Unlock windows call `OnGymUnlockPressed`, which either
 * skips a pending timer or requests the unlock. Activating or deactivating a room cancels any
 * expand preparation and switches the HUD mode.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.UnlockWindow;
using GalraLio.MyGym.View.UI.WindowTypes;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Game")]
    [DisallowMultipleComponent]
    public class RoomsPresenterGame : RoomsPresenterBase
    {
	    #region Strange signals
	    [Inject]
	    public BackButtonClicked BackButtonClicked { get; set; }

	    [Inject]
	    public WindowHideRequest WindowHideRequest { get; set; }

	    [Inject]
	    public LogicTutorial LogicTutorial { get; set; }
	    #endregion

		public LayerMask expandPreparationRaycastMask;

	    /// <summary>
	    /// Event mask to write back to the main camera's PhysicsRaycaster when expand preparation
	    /// ends; null means there is nothing to restore.
	    /// </summary>
	    protected LayerMask? originalRaycasterMask = null;

	    /// <summary>
	    /// Room currently in expand preparation. It is set by `OnPrepareToExpandRequest` and
	    /// cleared by `OnStartExpandRequest` and `CancelExpandPrepare`.
	    /// </summary>
	    protected IRoomView currentExpandPrepareRoom = null;

	    /// <summary>
	    /// `Unsubscribe` must be called with the same logic instance to detach these handlers.
	    /// </summary>
	    public override void Subscribe(IRoomManager logic)
	    {
		    base.Subscribe(logic);
		    logic.onRoomsExpandAvailabilityUpdatedEvent += OnRoomsExpandAvailabilityUpdatedEvent;

			logic.OnRoomUnlockComplete += OnRoomUnlockCompleteEvent;
	    }

	    public override void Unsubscribe(IRoomManager logic)
	    {
		    base.Unsubscribe(logic);
		    logic.onRoomsExpandAvailabilityUpdatedEvent -= OnRoomsExpandAvailabilityUpdatedEvent;

			logic.OnRoomUnlockComplete -= OnRoomUnlockCompleteEvent;
	    }

	    protected override void Start()
	    {
		    base.Start();

		    // Handlers are attached before `Init`, so any request a room raises during `Init` is
		    // already routed here.
		    foreach (var room in rooms.Values)
		    {
			    room.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;
			    room.roomUnlockRequest += OnRoomUnlockRequest;

			    room.startExpandRequest += OnStartExpandRequest;
			    room.prepareToExpandRequest += OnPrepareToExpandRequest;
			    room.onCannotExpand += OnCannotExpand;
			    
			    room.Init(this);
		    }
	    }

	    protected override void OnDestroy()
	    {
		    base.OnDestroy();
		    foreach (var room in rooms.Values)
		    {
			    room.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
			    room.roomUnlockRequest -= OnRoomUnlockRequest;
			    room.startExpandRequest -= OnStartExpandRequest;
			    room.prepareToExpandRequest -= OnPrepareToExpandRequest;
			    room.onCannotExpand -= OnCannotExpand;
		    }
	    }

	    /// <summary>
	    /// Overload for a running unlock timer. Both overloads open the Unlock window with
	    /// `OnGymUnlockPressed` as the button action.
	    /// </summary>
	    public override void ShowGymUnlockMessage(string title, string message, RoomType roomName, ISkippable skippable)
	    {
		    var gymUnlockViewData = new GymUnlockViewData(roomName, title, message, skippable);

		    WindowWithOptionsRequest.Dispatch(new WindowTypes.Unlock(), new UnlockWindowOptions
		    {
			    GymUnlockViewData = gymUnlockViewData,
			    OnUnlockPressed = OnGymUnlockPressed
		    });
	    }

	    public override void ShowGymUnlockMessage(string title, string message, RoomType roomName, Cost cost)
	    {
		    // The cost overload also hands the player-profile provider to the view data.
		    var gymUnlockViewData = new GymUnlockViewData(roomName, title, message, cost, playerProfileInteractionProvider);

		    WindowWithOptionsRequest.Dispatch(new WindowTypes.Unlock(), new UnlockWindowOptions
		    {
			    GymUnlockViewData = gymUnlockViewData,
			    OnUnlockPressed = OnGymUnlockPressed
		    });
	    }

	    protected override void OnRoomDeactivatedEvent(RoomType roomName)
	    {
		    // Any expand preparation is torn down first, restoring the HUD, the edit-mode flag,
		    // the overhead display and the raycast mask.
		    CancelExpandPrepare();

			base.OnRoomDeactivatedEvent(roomName);

			IRoomView roomView;
		    if (rooms.TryGetValue(roomName.ToString(), out roomView))
		    {
				// The default window is reopened unless a buy-with-resources window is current, so
				// an open purchase is not closed.
				gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.None);
				if (gui.windows.GetCurrentType().IsNot<WindowTypes.BuyWithResources>())
					gui.windows.OnShowDefault();
		    }
	    }

	    protected override void OnRoomActivatedEvent(RoomType roomName)
	    {
		    CancelExpandPrepare();

		    base.OnRoomActivatedEvent(roomName);

			IRoomView roomView;
			if (rooms.TryGetValue(roomName.ToString(), out roomView))
		    {
				// The HUD mode follows the room's setup type; types not listed leave the HUD mode
				// unchanged.
				var type = roomView.RoomConductor.RoomSetupDataInfo.roomType;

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
				    case RoomType.JuiceCafe:
					    gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.JuiceCafe);
					    break;
			    }
		    }
		}

	    /// <summary>
	    /// Recomputes each room's expand badge. A timer with TimeLeft ≤ 0 gives ExpandComplete; a
	    /// timer still running gives ExpandPending. Without a timer, an unexpanded room is
	    /// available only when its next level is positive and reached: next level 5 with player
	    /// level 6 gives ExpandAvailable, while player level 4 stays None. An already-expanded room
	    /// is available whenever `GetExpandCost` returns a cost.
	    /// </summary>
	    private void OnRoomsExpandAvailabilityUpdatedEvent()
	    {
		    foreach (var roomKV in rooms)
		    {
			    var logicRoom = logic.Get(roomKV.Value.RoomConductor.RoomSetupDataInfo.roomType);
			    ExpandAvailabilityState expandAvailabilityState = ExpandAvailabilityState.None;

			    var skippable = logicRoom.Skippable;
			    if (skippable != null)
			    {
				    if (skippable.TimeLeft <= 0)
				    {
					    expandAvailabilityState = ExpandAvailabilityState.ExpandComplete;
				    }
				    else
				    {
					    expandAvailabilityState = ExpandAvailabilityState.ExpandPending;
				    }
			    }
			    else
			    {
				    if (logicRoom.ExpandLevel == 0)
				    {
					    var computedLevel = logicRoom.GetNextExpandLevel();

					    if (computedLevel > 0)
					    {
						    if (playerProfileInteractionProvider.level >= computedLevel)
						    {
							    expandAvailabilityState = ExpandAvailabilityState.ExpandAvailable;
						    }
					    }
				    }
				    else
				    {
					    var computedCost = logicRoom.GetExpandCost();
					    if (computedCost != null)
					    {
						    expandAvailabilityState = ExpandAvailabilityState.ExpandAvailable;
					    }
				    }
			    }

			    // The timer is passed along as well and may be null.
			    roomKV.Value.SetExpandAvailableState(expandAvailabilityState, skippable);

		    }
	    }
	    
		private void OnRoomUnlockCompleteEvent(RoomType roomName)
		{
			// An unlocked room that is not active but is an activation candidate gets activated.
			// Otherwise, whether it is already active or not a candidate, its view plays the
			// unlocked transition.
			if (_activeRoomName != roomName.ToString() && activeRoomCandidates.Contains(roomName))
			{
				logic.ActivateRoom(roomName);
			}
			else
			{
				IRoomView roomView;
				if (rooms.TryGetValue(roomName.ToString(), out roomView))
				{
					roomView.TransitionToUnlockedRoom();
				}
			}
		}

		/// <summary>
		/// Reverses the expand-preparation UI. The raycast mask is restored only when one was
		/// stored, and only if the main camera has a PhysicsRaycaster, but the stored value is
		/// cleared either way.
		/// </summary>
		private void EndExpandPrepareState()
		{
			gui.hud.ShowAll();

			gui.windows.states.inEditMode = false;

			OverheadUIManager.instance.SetDefaultDisplayMode(true);


			//restore raycast mask
			if (originalRaycasterMask != null)
			{
				var physicsRaycaster = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
				if (physicsRaycaster != null)
				{
					physicsRaycaster.eventMask = originalRaycasterMask.Value;
				}

				originalRaycasterMask = null;
			}
		}

	    /// <summary>
	    /// Opens the purchase window only for BlockGrid rooms whose size at the stored
	    /// `ExpandLevel` is positive. The buy action runs `BuyExpand`. Closing the window by user
	    /// click ends the room's expansion.
	    /// </summary>
	    private void ShowExpandConfirm(RoomType type, Cost cost, int blockIndex)
	    {
		    UIGenericView headerView;
			IRoomView roomView;
			var roomName = type.ToString();
			if (rooms.TryGetValue(roomName, out roomView))
			{
				if (roomView.RoomConductor.RoomSetupDataInfo.roomExpandMode == RoomExpandMode.BlockGrid)
				{
					var logicRoom = logic.Get(type);
					var newSize = logicRoom.GetSizeInCellsAtExpandLevel(logicRoom.ExpandLevel);
					if (newSize > 0)
					{
						var buyView = PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, cost, () => BuyExpand(roomView, type, blockIndex));
						// `BuyWithResources` may return null, in which case the window is left
						// unconfigured.
						if (buyView != null)
						{
							buyView.header = Loc.Get("expandHeader");

							buyView.OnClosedByUserClick_Callback = roomView.ExpandEnded;
							headerView = buyView.IsolateHeader("expandGym");

							var newStyle = logic.RoomCapacity.GetStylePointsNextExpandLevel(type);
							headerView.SetText("newSize", newSize.ToString());
							headerView.SetText("newStyle", newStyle.ToString());

							headerView.SetText ("expandNewGymSize", Loc.Get ("expandNewGymSize"));
							headerView.SetText ("expandStyleReward", Loc.Get ("expandStyleReward"));

							buyView.actionButtonPrefixText = Loc.Get("idExpand");
						}
					}
				}
			}
	    }

	    /// <summary>
	    /// On success the buy window is hidden; on failure the room's expansion is ended.
	    /// </summary>
	    private void BuyExpand(IRoomView room, RoomType roomName, int blockIndex)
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
		/// Ignored in edit mode. For AvailableAtLevel the next level is looked up, and a
		/// non-positive value is reported as AtMaxExpandLevel with level 0. The optional callback
		/// is attached after the window is configured.
		/// </summary>
		private void OnCannotExpand(RoomType roomName, CannotExpandReason reason, Action onConfirm = null)
		{
			if (!equipmentInteractionProvider.isInEditMode)
				{
				var nextLevel = 0;
				if (reason == CannotExpandReason.AvailableAtLevel)
				{
					nextLevel = logic.Get(roomName).GetNextExpandLevel();

					if (nextLevel <= 0) reason = CannotExpandReason.AtMaxExpandLevel;
				}

				gui.confirmWnd.OnCannotExpandConfirm(reason, nextLevel);
				gui.confirmWnd.OnConfirm = onConfirm;
			}
		}

		private void CancelExpandPrepare()
		{
			// The field is cleared before `ExpandEnded` runs, so a nested cancel triggered from it
			// finds nothing to cancel.
			if (currentExpandPrepareRoom != null)
			{
				IRoomView room = currentExpandPrepareRoom;
				currentExpandPrepareRoom = null;
				EndExpandPrepareState();

				room.ExpandEnded();
			}
		}

	    /// <summary>
	    /// Returns true only outside edit mode for a room with a view. That room becomes the
	    /// preparing room, and any selected character is deselected.
	    /// </summary>
	    private bool OnPrepareToExpandRequest(RoomType roomName)
	    {
		    if (!equipmentInteractionProvider.isInEditMode)
		    {
				IRoomView roomView;
				if (rooms.TryGetValue(roomName.ToString(), out roomView))
				{
					currentExpandPrepareRoom = roomView;
					if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
						characterInteractionProvider.DeselectCharacter (characterInteractionProvider.selectedCharacterId);
					return true;
				}
		    }

		    return false;
	    }

	    /// <summary>
	    /// Preparation is ended first even when the request then does nothing (edit mode or unknown
	    /// room). With a cost and a successful `CheckForExpandStart`, the confirm window opens.
	    /// Without a cost, the reason comes from the next level: positive gives AvailableAtLevel,
	    /// otherwise AtMaxExpandLevel.
	    /// </summary>
	    private void OnStartExpandRequest(RoomType type, int blockIndex)
		{
	    	currentExpandPrepareRoom = null;
			EndExpandPrepareState();

		    RoomType roomName = type;
		    string roomNameString = type.ToString();

			if (!equipmentInteractionProvider.isInEditMode)
			{
				IRoomView roomView;
				if (rooms.TryGetValue(roomNameString, out roomView))
				{
					var logicRoom = logic.Get(type);
					var cost = logicRoom.GetExpandCost();
					if (cost != null)
					{
						if (roomView.CheckForExpandStart(blockIndex))
						{
							ShowExpandConfirm(roomName, cost, blockIndex);
						}
					}
					else
					{
						var nextLevel = logicRoom.GetNextExpandLevel();
						OnCannotExpand(roomName, nextLevel>0?CannotExpandReason.AvailableAtLevel: CannotExpandReason.AtMaxExpandLevel);
					}
				}
			}
		}

	    private bool OnExpandConfirmed(RoomType roomName, int blockIndex)
	    {
		    IRoomView roomView;
		    if (rooms.TryGetValue(roomName.ToString(), out roomView))
		    {
			    if (logic.Get(roomName).TryExpandRequest(blockIndex))
			    {
				    // On success the HUD switches to Club mode whatever the room type, and style
				    // is recalculated.
				    gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Club);
					UpdateStyle();
					return true;
			    }
			    else
			    {
					roomView.ExpandEnded ();
			    }
		    }

		    return false;
	    }

	    /// <summary>
	    /// True allows entering the room. Tutorials block it and expanded rooms always pass, while
	    /// a negative next level blocks it. When the level is reached, it passes only with a
	    /// finished timer. Otherwise it fails, showing the locked message with the required level,
	    /// except in edit mode.
	    /// </summary>
	    private bool OnTransitionToRoomCheckRequest(RoomType roomName)
	    {
		    if (LogicTutorial.IsAnyTutorialRunning)
			    return false;

			var logicRoom = logic.Get(roomName);
		    if (logicRoom.ExpandLevel > 0) return true;

		    IRoomView roomView;
		    if (rooms.TryGetValue(roomName.ToString(), out roomView))
		    {
			    var computedLevel = logicRoom.GetNextExpandLevel();
			    if (computedLevel < 0) return false;

			    if (playerProfileInteractionProvider.level >= computedLevel)
			    {
				    var skippable = logicRoom.Skippable;
				    if (skippable != null && skippable.TimeLeft <= 0)
				    {
					    // The skip is started without awaiting its result, and the transition is
					    // allowed at once.
					    skippable.TrySkipAsync(); 
					    return true;
					}
			    }
				else
			    {
				    if (!equipmentInteractionProvider.isInEditMode)
				    {
					    if (playerProfileInteractionProvider.level >= computedLevel)
					    {
						    roomView.ShowLockedView(Loc.Get(string.Format("unlock{0}AvailableMessage", roomName)));
					    }
					    else
					    {
						    if (!LogicTutorial.IsAnyTutorialRunning)
						    {
							    roomView.ShowLockedView(Loc.Get(string.Format("unlock{0}Message", roomName),
								    computedLevel));
						    }
					    }
				    }
			    }
		    }
		    
		    return false;
	    }

		/// <summary>
		/// Handles an unlock request for a stage; a negative stage means the next one, e.g. current
		/// expand 2 turns -1 into 3. The purchase path needs the next level reached and the stage
		/// at most one past the current.
		/// </summary>
		private void OnRoomUnlockRequest(RoomType type, int desiredExpandStage)
		{
			var roomName = type.ToString();

			if (LogicTutorial.IsAnyTutorialRunning)
				return;

			IRoomView roomView;
			var hasViewRoom = rooms.TryGetValue(roomName, out roomView);
			if (!hasViewRoom)
			{
				Debug.LogError($"Room doesn't exist: {type}. WHAT?");
				return;
			}

			var roomExpandMode = roomView.RoomConductor.RoomSetupDataInfo.roomExpandMode;

			var logicRoom = logic.Get(type);
			var computedLevel = logicRoom.GetNextExpandLevel();
			if (computedLevel < 0)
			{
					// A negative next level shows an informational window with the unlock level of
					// the desired stage.
					gui.confirmWnd.OnCustom(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get($"unlock{roomName}Room{desiredExpandStage}InavailableMessage", logicRoom.GetExpandUnlockLevel(desiredExpandStage)), null, false, null);
				return;
			}

				var currentExpand = logicRoom.ExpandLevel;
				if (desiredExpandStage < 0)
				{
					desiredExpandStage = currentExpand + 1;
				}

				if (playerProfileInteractionProvider.level >= computedLevel && desiredExpandStage <= currentExpand + 1)
				{
					var cost = logicRoom.GetExpandCost();
					// A null cost ends the request without any message.
					if (cost == null) return;

					var skippable = logicRoom.Skippable;
					if (skippable == null)
					{
						if (!equipmentInteractionProvider.isInEditMode)
						{
							if (currentExpand == 0)
							{
								ShowGymUnlockMessage(Loc.Get(string.Format("unlock{0}Header", roomName)), Loc.Get(string.Format("unlock{0}AvailableMessage", roomName)), type, cost);
							}
							else
							{
								ShowGymUnlockMessage(Loc.Get(string.Format("unlock{0}Room{1}Header", roomName, desiredExpandStage)), Loc.Get(string.Format("unlock{0}Room{1}Message", roomName, desiredExpandStage)), type, cost);
							}
						}
					}
					else
					{
						if (skippable.TimeLeft <= 0)
						{
							// A finished timer is skipped without awaiting, and the open window is
							// hidden.
							skippable.TrySkipAsync();
							WindowHideRequest.Dispatch();
						}
						else
						{
							if (!equipmentInteractionProvider.isInEditMode)
							{
								if (currentExpand == 0)
								{
									ShowGymUnlockMessage(Loc.Get(string.Format("unlock{0}Header", roomName)), Loc.Get(string.Format("unlock{0}Waiting", roomName)), type, skippable);
								}
								else
								{
									ShowGymUnlockMessage(Loc.Get(string.Format("unlock{0}Room{1}Header", roomName, desiredExpandStage)), Loc.Get(string.Format("unlock{0}Room{1}WaitMessage", roomName, desiredExpandStage)), type, skippable);
								}
							}
						}
					}
				}
				else if (equipmentInteractionProvider.isInEditMode)
				{
					// In edit mode an unavailable stage shows nothing.
					return;
				}
				else
				{
					if (currentExpand == 0)
					{
						if (playerProfileInteractionProvider.level >= computedLevel)
						{
							roomView.ShowLockedView(Loc.Get(string.Format("unlock{0}AvailableMessage", roomName)));
						}
						else
						{
							if (!LogicTutorial.IsAnyTutorialRunning)
							{
								roomView.ShowLockedView(Loc.Get(string.Format("unlock{0}Message", roomName), computedLevel));
							}
						}
					}
					else
					{
						// For a stage too far ahead, a positive unlock level picks the
						// room-specific text and anything else picks the fixed key. The unlock
						// level is also passed to the window.
						var unlockLevel = logicRoom.GetExpandUnlockLevel(desiredExpandStage);
						var text = unlockLevel > 0 ? Loc.Get($"unlock{roomName}RoomInavailableMessage") : Loc.Get("unlockSportClubRoom4InavailableMessage");
						gui.confirmWnd.OnCustom(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), text, null, false, null, unlockLevel);
					}
				}
	    }

	    /// <summary>
	    /// Returns true when a pending timer is skipped or an unlock completes without a timer. If
	    /// the unlock starts a timer, the waiting window is shown instead and false is returned.
	    /// </summary>
	    private async Task<bool> OnGymUnlockPressed(RoomType type)
	    {
		    var roomName = type.ToString();

		    IRoomView roomView;
		    if (rooms.TryGetValue(roomName, out roomView))
		    {
			    var room = logic.Get(type);
				// Read before the unlock request, so the message keys use the next stage:
				// ExpandLevel 1 gives the Room2 keys.
				var expandStage = room.ExpandLevel;

				var skippable = room.Skippable;
				if (skippable != null)
				{
					var result = await skippable.TrySkipAsync();
					if (result == SkipResult.Skipped)
					{
						WindowHideRequest.Dispatch();
						return true;
					}
				}
				else
			    {
					if (room.TryUnlockRequest())
					{
						skippable = room.Skippable;
						if (skippable != null)
						{
							if (expandStage == 0)
							{
								ShowGymUnlockMessage(Loc.Get(string.Format("unlock{0}Header", roomName)), Loc.Get(string.Format("unlock{0}Waiting", roomName)), type, skippable);
							}
							else
							{
								ShowGymUnlockMessage(Loc.Get(string.Format("unlock{0}Room{1}Header", roomName, expandStage+1)), Loc.Get(string.Format("unlock{0}Room{1}Message", roomName, expandStage+1)), type, skippable);
							}
						}
						else
						{
							WindowHideRequest.Dispatch();

							roomView.TransitionToUnlockedRoom();
							return true;
						}
					}
				}
		    }

		    return false;
	    }
    }
}
