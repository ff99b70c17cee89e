/*
 * Presents a room in the scene. Grid, zone and placement queries are delegated to the required
 * `RoomConductor`, and UI interaction is turned into request events tagged with the room type
 * (unlock, expand, activate, deactivate, floor pointer input). Active state drives toggled
 * objects, `AutoHider`s and the actors' display mode. Expansion state drives two overhead icons,
 * one for available/complete and one for the pending timer. `Start` instantiates those icons and
 * wires floor-tagged pointer routers. `SetNewSize` rescans children and resets the icons. Floor
 * pointer input is forwarded only while the room is activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.EventHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Rooms
{
	[RequireComponent(typeof(RoomConductor))]
	public abstract class RoomView : strange.extensions.mediation.impl.View, IRoomView, IActivateDeactiavateWatchable
	{
		/// <summary>
		/// The floor tag selects which pointer routers have their input forwarded as floor events.
		/// </summary>
		public static readonly string roomFloorTag = "RoomFloor";
		public static readonly string roomRoofTag = "RoomRoof";
		public static readonly string roomWallTag = "RoomWall";

		protected static readonly string iconAttachmentObjectName = "icon_attachment";

		public event RoomDeactivatedEvent onRoomDeactivatedEvent;
		public event RoomActivatedEvent onRoomActivatedEvent;

		/// <summary>
		/// Chooses between Hidden and OnlyBase for actors while the room is inactive.
		/// </summary>
		[SerializeField] protected bool hideActorsWhenInactive;
		[SerializeField, ReorderableList] protected ToggleInfo[] activeRoomToggles;

		[SerializeField, Header("Expand/unlock Overhead UI")]
		protected SingleActionIcon.Holder expandOverheadIcon;

		/// <summary>
		/// Picked by `expandLevel`, clamped to the array bounds.
		/// </summary>
		[SerializeField, Header("Expand icons for each expand level."), ReorderableList]
		public Sprite[] expandAvailableIcons;

		[SerializeField] protected Sprite expandCompleteIcon;
		[SerializeField] protected TimerIcon.Holder expandPendingOverheadIcon;
		[SerializeField] protected Transform iconAttachment;
		[SerializeField] protected FeatureLockedWindow LockedWindow;

	    private RoomConductor roomConductor_;
		private AutoHider[] autoHiders;

		/// <summary>
		/// Current expansion state of the icons; `SetExpandAvailableState` ignores a repeat of it.
		/// </summary>
		protected ExpandAvailabilityState expandAvailabilityState = ExpandAvailabilityState.None;

		private bool activated;
		private GUIRoot gui_;
		/// <summary>
		/// Counts overlapping trigger entries, so activation and deactivation are requested only at
		/// the first entry and the last exit.
		/// </summary>
		private int activeRoomTriggersCount;

		public virtual bool IsReady => true;
		public int expandLevel { get; protected set; }

		public RoomsPresenterBase RoomsPresenter { get; protected set; }

		public bool IsActivated => activated;

		public RoomConductor RoomConductor
		{
			get
			{
				// Searched lazily, inactive children included. `this == null` uses Unity's
				// destroyed-object check, so a destroyed view yields null. A null result is not
				// cached, so the search repeats on each access.
				if (roomConductor_ == null) {
					roomConductor_ = this == null || gameObject == null ? 
						null :
						gameObject.GetComponentInChildren<RoomConductor>(true);
				}

				return roomConductor_;
			}
		}

		public string RoomName => RoomConductor != null ? RoomConductor.RoomSetupDataInfo.name : null;
		public GameObject ViewObject => gameObject;
		
		public GameObject RoomObject
		{
			get
			{
				var rc = RoomConductor;
				if (rc != null) {
					// Falls back to the conductor's own object when no `roomObject` is set.
					return rc.roomObject != null ? rc.roomObject : rc.gameObject;
				} else {
					return !this ? null : gameObject;
				}
			}
		}

		/// <summary>
		/// Activated gives Full; inactive with `hideActorsWhenInactive` gives Hidden; otherwise
		/// OnlyBase.
		/// </summary>
		public DisplayMode ActorsDisplayMode => (DisplayMode)
			(activated ? DisplayMode.Full : hideActorsWhenInactive ? DisplayMode.Hidden : DisplayMode.OnlyBase);

		public virtual Vector3 HomeFocusPosition
		{
			get
			{
				// Maps `RoomSize` to a world extent and adds half of it to the room origin, giving
				// the floor centre. Example: size (20, 10) and cellSize 0.1 give (2, 0, 1), so
				// origin + (1, 0, 0.5).
				var s = roomConductor_.coordsMapper.ConvertPositionFromRoomCooordinates(roomConductor_.RoomSize);
				return RoomObject.transform.position + s*0.5f;
			}
		}

		public IRoomActivator Activator => MyActivator;

		[Inject]
		public RoomActivator MyActivator { get; set; }

		protected GUIRoot gui => GetGUI();

		public virtual void Init(RoomsPresenterBase roomsPresenterPresenter)
		{
			RoomsPresenter = roomsPresenterPresenter;
		}

		/// <summary>
		/// Resizes the conductor, rescans children so new floor routers get wired, hides both icons
		/// and resets the state to None. Because of the reset, the next `SetExpandAvailableState`
		/// with any non-None state is applied and shows the icons again.
		/// </summary>
		public virtual void SetNewSize(int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks, bool animate)
		{
			if (RoomConductor != null) {
				RoomConductor.SetCurrentSize(newSize);
			}

			FindAllObjects();

			this.expandLevel = expandLevel;

			if (expandOverheadIcon != null && expandOverheadIcon.instance != null)
				expandOverheadIcon.icon.gameObject.SetActive(false);

			if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null)
				expandPendingOverheadIcon.icon.gameObject.SetActive(false);

			expandAvailabilityState = ExpandAvailabilityState.None;
			Debug.Log($"expand set to {expandAvailabilityState}");
		}

		public virtual void StartExpand()
		{
			// Available requests an expansion with block index -1; Pending and Complete move the
			// camera to the room; None does nothing.
			switch (expandAvailabilityState) {
			case ExpandAvailabilityState.ExpandAvailable:
				RequestStartExpand(-1);
				break;
			case ExpandAvailabilityState.ExpandPending:
				StartTransitionToRoom();
				break;
			case ExpandAvailabilityState.ExpandComplete:
				StartTransitionToRoom();
				break;
			}
		}

		public virtual bool CheckForExpandStart(int blockIndex)
		{
			// The base view never starts an expansion from a block.
			return false;
		}

		public virtual void ExpandEnded()
		{

		}

		/// <summary>
		/// The flag is set before `UpdateAutoHiders`, which reads it. Events carry `RoomName`,
		/// which is null without a conductor.
		/// </summary>
		public virtual void SetActiveState(bool state)
		{
			activated = state;
			UpdateActiveRoomToggles(state);
			UpdateAutoHiders();

			if (state) {
				if (onRoomActivatedEvent != null) onRoomActivatedEvent(RoomName);
			} else {
				if (onRoomDeactivatedEvent != null) onRoomDeactivatedEvent(RoomName);
			}
		}

		public virtual void SetExpandAvailableState(ExpandAvailabilityState state, ITimedProcess timedProcess)
		{
			// A repeated state returns early, so a new `timedProcess` for an already-Pending room
			// is not applied.
			if (expandAvailabilityState == state) return;

			expandAvailabilityState = state;

			if (expandOverheadIcon != null && expandOverheadIcon.instance != null) {
				switch (state) {
				case ExpandAvailabilityState.None:
					expandOverheadIcon.icon.gameObject.SetActive(false);
					break;
				case ExpandAvailabilityState.ExpandAvailable:
					if (expandAvailableIcons != null && expandAvailableIcons.Length > 0)
						expandOverheadIcon.instance.iconSprite = 
							expandAvailableIcons[Mathf.Clamp(expandLevel, 0, expandAvailableIcons.Length - 1)];
					expandOverheadIcon.icon.gameObject.SetActive(true);
					break;
				case ExpandAvailabilityState.ExpandPending:
					expandOverheadIcon.icon.gameObject.SetActive(false);
					break;
				case ExpandAvailabilityState.ExpandComplete:
					expandOverheadIcon.instance.iconSprite = expandCompleteIcon;
					expandOverheadIcon.icon.gameObject.SetActive(true);
					break;
				}
			}

			if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null) {
				switch (state) {
				case ExpandAvailabilityState.None:
					expandPendingOverheadIcon.icon.gameObject.SetActive(false);
					break;
				case ExpandAvailabilityState.ExpandAvailable:
					expandPendingOverheadIcon.icon.gameObject.SetActive(false);
					break;
				case ExpandAvailabilityState.ExpandPending:
					// The timer's completion runs `OnPendingExpandIconTimerComplete`; clicking the
					// icon runs `StartExpand`, which in Pending moves the camera.
					expandPendingOverheadIcon.instance.SetData(timedProcess, OnPendingExpandIconTimerComplete);
					expandPendingOverheadIcon.instance.onClick = StartExpand;
					expandPendingOverheadIcon.icon.gameObject.SetActive(true);
					break;
				case ExpandAvailabilityState.ExpandComplete:
					expandPendingOverheadIcon.icon.gameObject.SetActive(false);
					break;
				}
			}
		}

	    public virtual void TransitionToUnlockedRoom()
	    {
	       StartTransitionToRoom();
	    }

	    public virtual bool GetZoneCenter(string zoneName, out Vector3 position)
		{
			return RoomConductor.GetZoneCenter(zoneName, out position);
		}

		public virtual bool GetZoneCenterLocal(string zoneName, out Vector3 position)
		{
			return RoomConductor.GetZoneCenterLocal(zoneName, out position);
		}

		public virtual bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
		{
			return RoomConductor.GenerateRandomPointInsideZone(zoneName, out position);
		}

		public virtual bool HasZone(string destinationZoneName)
		{
			return RoomConductor.HasZone(destinationZoneName);
		}

		public virtual bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition)
		{
			return RoomConductor.GenerateRandomLocalPointInsideZone(zoneName, out localPosition);
		}

		public virtual bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
		{
			return RoomConductor.GenerateRandomPointInsideZone(zoneName, out position, out rotation);
		}

		public virtual bool GenerateRandomLocalPointInsideZone(
			string zoneName, out Vector3 localPosition, out Quaternion rotation)
		{
			return RoomConductor.GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out rotation);
		}

		public virtual EquipmentPlacement FindFreeSpaceForEquipment(IEquipmentActor actor, FindPlacementOptions placementOptions)
		{
			// Without a given start, the search begins at `RoomSize`.
			if (!placementOptions.StartingSearchPosition.HasValue)
				placementOptions.StartingSearchPosition = RoomConductor.RoomSize;
			// Wall-mounted actors search wall space using their wall sizes; others search floor
			// space by footprint.
			return actor.wallMounted ? 
				RoomConductor.FindFreeSpaceOnWall(
					actor.size, actor.wallSize, actor.wallSizeWithMargin, 
					placementOptions, actor.occupiesFloorSpace) :
				RoomConductor.FindFreeSpace(actor.size, placementOptions);
		}

		public virtual void ShowLockedView(string message)
		{
			if (LockedWindow != null) {
				LockedWindow.Description = message;
				LockedWindow.Show();
			} else {
				Debug.LogWarningFormat(
					"No 'Locked View' set for RoomView {0}. Message: '{1}'.", gameObject.name, message);
			}
		}

		int IRoomView.GetRoomZonesCount(string zoneNamePrefix)
		{
			// Counts zones whose names start with the prefix, so an empty prefix counts every
			// zone. Returns 0 without a conductor.
			return RoomConductor != null ? RoomConductor.zones.Count(x => x.name.StartsWith(zoneNamePrefix)) : 0;
		}

		public virtual RoomCoordinates GetFloorCoordinates(Vector3 worldPoint)
		{
			// The base view has no floor tiles: it logs an error and returns `InvalidPosition`.
			// The method is virtual so a subclass can supply it.
			Debug.LogError(string.Format("RoomView {0} doesn't support floor tiles", name));
			return RoomCoordinates.InvalidPosition;
		}

		public virtual RoomCoordinates GetBlockIndex(RoomCoordinates coords)
		{
			Debug.LogError(string.Format("RoomView {0} doesn't support block inicies", this.name));
			return RoomCoordinates.InvalidPosition;
		}

		public virtual Rooms.BlockGridRoom.IFloorBuilder FloorPainter
		{
			get
			{
				Debug.LogError(string.Format("RoomView {0} doesn't support floor painting", name));
				return null;
			}
		}

		public virtual Rooms.BlockGridRoom.Walls.IOuterWallsBuilder WallsBuilder
		{
			get
			{
				Debug.LogError(string.Format("RoomView {0} doesn't support walls painting", name));
				return null;
			}
		}

		protected void UpdateAutoHiders()
		{
			if (autoHiders != null && autoHiders.Length > 0) {
				foreach (var autoHider in autoHiders) {
					// The Unity bool check skips destroyed hiders. Hiders are enabled only while
					// the room is activated.
					if (autoHider)
						autoHider.enabled = activated;
				}
			}
		}

		protected virtual void UpdateActiveRoomToggles(bool state)
		{
			if (activeRoomToggles != null && activeRoomToggles.Length > 0) {
				foreach (var toggle in activeRoomToggles) {
					if (toggle.gameObject != null) {
						// XOR: with `invert` false the object shows only while active; with true,
						// only while inactive.
						toggle.gameObject.SetActive(state ^ toggle.invert);
					}
				}
			}
		}

		protected void TransitionCameraTo(Vector3 position, Action<bool> onComplete = null)
		{
			CameraController.instance.CenterCameraOn(position, onComplete);
		}

		protected void SendOnCannotExpand(CannotExpandReason reason, Action onConfirm = null)
		{
			if (onCannotExpand != null) {
				onCannotExpand(RoomConductor.RoomSetupDataInfo.roomType, reason, onConfirm);
			}
		}

		public void StartTransitionToRoom(Action<bool> onComplete)
		{
			// `unlocked` stays false when nothing handles the check, so the camera moves only when
			// a check handler returns true. A failed check also requests an unlock with level -1.
			bool unlocked = false;
			if (transitionToRoomCheckRequest != null) {
				unlocked = transitionToRoomCheckRequest(RoomConductor.RoomSetupDataInfo.roomType);
				if (!unlocked) {
					if (roomUnlockRequest != null) {
						roomUnlockRequest(RoomConductor.RoomSetupDataInfo.roomType, -1);
					}
				}
			}

			if (!unlocked) {
				if (onComplete == null) {
					return;
				} else {
					// The caller learns of the refusal through `onComplete(false)`.
					onComplete(unlocked);
					return;
				}
			}

				// `onComplete` is handed to the camera, which reports when centring finishes.
				TransitionCameraTo(HomeFocusPosition, onComplete);
		}

		public void StartTransitionToRoom()
		{
			StartTransitionToRoom(null);
		}

		public bool SendPrepareToExpandRequest()
		{
			if (prepareToExpandRequest != null) {
				// Returns false when nothing is subscribed.
				return prepareToExpandRequest(RoomConductor.RoomSetupDataInfo.roomType);
			}
			return false;
		}

		public void RequestStartExpand(int blockIndex)
		{
			if (startExpandRequest != null) {
				startExpandRequest(RoomConductor.RoomSetupDataInfo.roomType, blockIndex);
			}
		}

		public void RequestUnlock()
		{
			if (roomUnlockRequest != null) {
				roomUnlockRequest(RoomConductor.RoomSetupDataInfo.roomType, -1);
			}
		}

		public void RequestUnlock(int desiredExpandLevel)
		{
			if (roomUnlockRequest != null) {
				roomUnlockRequest(RoomConductor.RoomSetupDataInfo.roomType, desiredExpandLevel);
			}
		}

	    [UsedImplicitly]
	    public void RoomZoneTriggerEnter()
	    {
	        activeRoomTriggersCount++;
	        // Only the 0 → 1 step requests activation; further overlapping triggers just count.
	        if (activeRoomTriggersCount == 1) {
	            if (activateRoomRequest != null) {
	                activateRoomRequest(RoomConductor.RoomSetupDataInfo.roomType);
	            }
	        }
	    }

	    [UsedImplicitly]
	    public void RoomZoneTriggerExit()
	    {
	        activeRoomTriggersCount--;
	        // Only the 1 → 0 step requests deactivation. An exit without a matching entry drives
	        // the count negative and sends nothing.
	        if (activeRoomTriggersCount == 0) {
	            if (deactivateRoomRequest != null) {
	                deactivateRoomRequest(RoomConductor.RoomSetupDataInfo.roomType);
	            }
	        }
	    }

		protected override void Awake()
		{
			base.Awake();
		}

		// Use this for initialization
		protected override void Start()
		{
			// Outside play mode, base `Start` and all setup are skipped.
			if (Application.isPlaying) {
				base.Start();

				FindAllObjects();

				// Icons are created only when an attachment is set, and both follow it through
				// `DynamicWorldPositionProvider`.
				if (iconAttachment != null) {
					if (expandOverheadIcon != null && expandOverheadIcon.prefab != null) {
						expandOverheadIcon.Instantiate(this);
						// The pending icon's click handler is assigned later, in
						// `SetExpandAvailableState`.
						expandOverheadIcon.instance.onClick.AddListener(StartExpand);
						expandOverheadIcon.icon.worldPositionProvider = 
							new DynamicWorldPositionProvider(iconAttachment);
					} else {
						Debug.LogWarningFormat(
							"{0}: Missing Expand Overhead UI Icon prefab.", GetType().Name);
					}

					if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.prefab != null) {
						expandPendingOverheadIcon.Instantiate(this);
						expandPendingOverheadIcon.icon.worldPositionProvider = 
							new DynamicWorldPositionProvider(iconAttachment);
					} else {
						Debug.LogWarningFormat(
							"{0}: Missing Expand Pending Overhead UI Icon prefab.", GetType().Name);
					}
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Detaches the same floor-tagged routers that `FindAllObjects` wired.
			var pointers = GetComponentsInChildren<IPointerEventsRouter>(true);
			if (pointers != null) {
				foreach (var ptr in pointers) {
					if (ptr != null && ptr.gameObject.CompareTag(RoomView.roomFloorTag)) {
						ptr.onPointerClick -= OnFloorPointerClick;
						ptr.onPointerDown -= OnFloorPointerDown;
						ptr.onPointerUp -= OnFloorPointerUp;
					}
				}
			}
		}

		[PostConstruct]
		public void Init()
		{
			MyActivator.View = this;
		}

		private GUIRoot GetGUI()
		{
			if (gui_ != null) return gui_;
			// Looked up by name once, then cached.
			gui_ = GameObject.Find("_GUIRoot").GetComponent<GUIRoot>();
			return gui_;
		}

		private void FindAllObjects()
		{
			autoHiders = transform.GetComponentsInChildren<AutoHider>();

			var pointers = GetComponentsInChildren<IPointerEventsRouter>(true);
			if (pointers != null) {
				foreach (var ptr in pointers) {
					if (ptr.gameObject.CompareTag(RoomView.roomFloorTag)) {
						// Removing before adding keeps one subscription per handler when
						// `FindAllObjects` runs again from `SetNewSize`.
						ptr.onPointerClick -= OnFloorPointerClick;
						ptr.onPointerDown -= OnFloorPointerDown;
						ptr.onPointerUp -= OnFloorPointerUp;
						ptr.onPointerClick += OnFloorPointerClick;
						ptr.onPointerDown += OnFloorPointerDown;
						ptr.onPointerUp += OnFloorPointerUp;
					}
				}
			}
		}

		private void OnFloorPointerClick(PointerEventData pointerEventData)
		{
			// Input on an inactive room's floor is dropped.
			if (activated) {
				if (floorPointerClickEvent != null)
					floorPointerClickEvent(pointerEventData, RoomConductor.RoomSetupDataInfo.roomType);
			}
		}

		private void OnFloorPointerDown(PointerEventData pointerEventData)
		{
			if (activated) {
				if (floorPointerDownEvent != null)
					floorPointerDownEvent(pointerEventData, RoomConductor.RoomSetupDataInfo.roomType);
			}
		}

		private void OnFloorPointerUp(PointerEventData pointerEventData)
		{
			if (activated) {
				if (floorPointerUpEvent != null)
					floorPointerUpEvent(pointerEventData, RoomConductor.RoomSetupDataInfo.roomType);
			}
		}

		private void OnPendingExpandIconTimerComplete()
		{
			// When the timer ends, the expand icon switches to the complete sprite. The state
			// becomes Complete only if that icon exists.
			expandPendingOverheadIcon.icon.gameObject.SetActive(false);
			if (expandOverheadIcon != null && expandOverheadIcon.instance != null) {
				expandOverheadIcon.instance.iconSprite = expandCompleteIcon;
				expandOverheadIcon.icon.gameObject.SetActive(true);
				expandAvailabilityState = ExpandAvailabilityState.ExpandComplete;
				Debug.Log($"expand set to {expandAvailabilityState}");
			}
		}

		#region IRoomView events
		public event TransitionToRoomCheckRequest transitionToRoomCheckRequest;
		public event RoomUnlockRequest roomUnlockRequest;
		public event PrepareToExpandRequest prepareToExpandRequest;
		public event StartExpandRequest startExpandRequest;
		
		public event DeactivateRoomRequest deactivateRoomRequest;
		public event ActivateRoomRequest activateRoomRequest;

		public event FloorPointerClickEvent floorPointerClickEvent;
		public event FloorPointerDownEvent floorPointerDownEvent;
		public event FloorPointerUpEvent floorPointerUpEvent;

		public event OnCannotExpandEvent onCannotExpand;
		#endregion

	    [Serializable]
		public struct ToggleInfo
		{
			public GameObject gameObject;

			/// <summary>
			/// Pairs an object with whether its visibility is inverted relative to the room's
			/// active state.
			/// </summary>
			[Tooltip("When enabled - hide when active, show when inactive.")]
			public bool invert;
		}
	}
}
