/*
 * Acts as the abstract view for one room. It turns room input (clicks on floor objects, zone
 * trigger enter and exit, clicks on the overhead expand icons) into outgoing events that carry the
 * room's setup name, and it applies incoming commands (active state, new size, expand
 * availability) to toggled objects, AutoHiders and overhead icons. The RoomConductor found on this
 * object or its children supplies geometry, zones and the room name, and most zone queries forward
 * straight to it. Start creates the overhead icons in play mode only. FindAllObjects rescans
 * children from Start and from SetNewSize, and expandAvailabilityState decides which icons show
 * and what an icon click does.
 */
using System;
using System.Linq;
using UnityEngine;
using UI = UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Presentation;
using GalraLio.MyGym.View.Actors;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.EventHelpers;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.HUD.Skip.TimerIcon;
using GalraLio.MyGym.Presentation.Providers;

namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// The component also runs in the editor, which is why Start checks Application.isPlaying
    /// before doing any setup.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(RoomConductor))]
    public abstract class RoomView : View, IRoomView, IActivateDeactiavateWatchable
    {
        /// <summary>
        /// Pointer routers on objects with this tag are the ones whose click, down and up events
        /// are forwarded as floor events.
        /// </summary>
        public static readonly string roomFloorTag = "RoomFloor";
        public static readonly string roomRoofTag = "RoomRoof";
        public static readonly string roomWallTag = "RoomWall";
        protected static readonly string iconAttachmentObjectName = "icon_attachment";

        /// <summary>
        /// An object shown or hidden as the room becomes active or inactive;
        /// UpdateActiveRoomToggles sets it active to state XOR invert.
        /// </summary>
        [Serializable]
        public struct ToggleInfo
        {
            public GameObject gameObject;
            [TooltipAttribute("When enabled - hide when active, show when inactive.")]
            public bool invert;
        }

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

        /// <summary>
        /// Set by SetNewSize and used to choose the sprite in expandAvailableIcons.
        /// </summary>
        public int expandLevel { get; protected set; }

        /// <summary>
        /// When true, actors in an inactive room get DisplayMode.None instead of DisplayMode.Thin.
        /// </summary>
        [SerializeField]
        protected bool hideActorsWhenInactive = false;
        [SerializeField]
        [InspectorHelpers.ReorderableList]
        protected ToggleInfo[] activeRoomToggles;
        [SerializeField]
        [UnityEngine.Header("Expand/unlock Overhead UI")]
        protected SingleActionIcon.Holder expandOverheadIcon = null;
        /// <summary>
        /// One sprite per expand level; levels past the end reuse the last sprite, so with 3
        /// sprites level 5 gets index 2.
        /// </summary>
        [UnityEngine.Header("Expand icons for each expand level.")]
        [InspectorHelpers.ReorderableList]
        [SerializeField]
        public Sprite[] expandAvailableIcons = null;
        [SerializeField]
        protected Sprite expandCompleteIcon = null;
        [SerializeField]
        protected TimerIcon.Holder expandPendingOverheadIcon = null;
        [SerializeField]
        protected Transform iconAttachment = null;
        [SerializeField]
        protected FeatureLockedView lockedView = null;

        /// <summary>
        /// Cached by the roomConductor property on first successful lookup.
        /// </summary>
        private RoomConductor roomConductor_;
        /// <summary>
        /// Filled by FindAllObjects; UpdateAutoHiders uses whatever the last scan found.
        /// </summary>
        private AutoHider[] autoHiders;
        /// <summary>
        /// Changed only by SetActiveState; floor pointer forwarding and AutoHider enabling both
        /// depend on it.
        /// </summary>
        private bool activated;

        private GUIRoot gui_;
        /// <summary>
        /// Counts room zone triggers currently entered, so overlapping triggers produce a single
        /// activate request and a single deactivate request.
        /// </summary>
        private int activeRoomTriggersCount;
        /// <summary>
        /// Compared in SetExpandAvailableState to skip repeated states, and read by StartExpand to
        /// choose what a click does.
        /// </summary>
        protected ExpandAvailabilityState expandAvailabilityState;

        public bool isActivated
        {
            get
            {
                return activated;
            }
        }

        public RoomConductor roomConductor
        {
            get
            {
                // Unity's overloaded == makes a destroyed component compare equal to null, so a
                // destroyed view yields null here instead of touching gameObject; the search
                // includes inactive children and is retried on each read while nothing is found.
                if (roomConductor_ == null)
                    roomConductor_ = this == null || gameObject == null ? null : gameObject.GetComponentInChildren<RoomConductor>(true);

                return roomConductor_;
            }
        }


        public string roomName
        {
            get
            {
                // Null when no RoomConductor exists; other members read roomSetupDataInfo.name
                // through the conductor directly and assume one is present.
                return roomConductor == null ? null : roomConductor.roomSetupDataInfo.name;
            }
        }

        public GameObject viewObject
        {
            get
            {
                return gameObject;
            }
        }

        public GameObject roomObject
        {
            get
            {
                var roomConductor = this.roomConductor;
                // Falls back in order: the conductor's roomObject, then the conductor's own
                // GameObject, then this view's GameObject.
                return roomConductor == null ? gameObject :
                    roomConductor.roomObject != null ? roomConductor.roomObject : roomConductor.gameObject;
            }
        }

        public DisplayMode actorsDisplayMode
        {
            get
            {
                // Active rooms show everything; inactive rooms show nothing or a thin display,
                // depending on hideActorsWhenInactive.
                return activated ? DisplayMode.Everything :
                    hideActorsWhenInactive ? DisplayMode.None :
                    DisplayMode.Thin;
            }
        }

        public virtual Vector3 homeFocusPosition
        {
            get
            {
                // Converts the room size from room coordinates to a world offset and adds half of
                // it to the room object's position, giving the room's centre; it reads the cached
                // roomConductor_ field, so the roomConductor property must have been read first.
                var roomSize = roomConductor_.coordsMapper.ConvertPositionFromRoomCooordinates(roomConductor_.roomSize);
                return roomConductor_.roomObject.transform.position + roomSize * 0.5f;
            }
        }

        public IRoomActivator Activator
        {
            get { return MyActivator; }
        }

        /// <summary>
        /// Injected; Init links it back to this view after injection.
        /// </summary>
        [Inject]
        public RoomActivator MyActivator { get; set; }

        protected GUIRoot gui
        {
            get
            {
                return GetGUI();
            }
        }

        /// <summary>
        /// Resizes the conductor, rescans children because the new size can add floor routers or
        /// AutoHiders, stores the level, and hides both overhead icons. Resetting the state to None
        /// means the next SetExpandAvailableState call with any other state counts as a change and
        /// gets applied.
        /// </summary>
        public virtual void SetNewSize(int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate)
        {
            if (roomConductor != null)
                roomConductor.SetCurrentSize(newSize);

            FindAllObjects();

            this.expandLevel = expandLevel;

            if (expandOverheadIcon != null && expandOverheadIcon.instance != null)
                expandOverheadIcon.icon.gameObject.SetActive(false);

            if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null)
                expandPendingOverheadIcon.icon.gameObject.SetActive(false);

            expandAvailabilityState = ExpandAvailabilityState.None;
        }

        public virtual void SetWallsSprite(Sprite sprite) { }
        public virtual void SetFloorSprite(Sprite sprite) { }

        /// <summary>
        /// Handles clicks on the expand icon and the pending timer icon. Available requests an
        /// expansion with block index -1, Pending and Complete try to move to the room, and None
        /// does nothing.
        /// </summary>
        public virtual void StartExpand()
        {
            switch (expandAvailabilityState)
            {
                case ExpandAvailabilityState.ExpandAvailable:
                    RequestStartExpand(-1);
                    break;

                case ExpandAvailabilityState.ExpandPending:
                    //On pending icon clicked - initiate unlock now.
                    StartTransitionToRoom();
                    break;

                case ExpandAvailabilityState.ExpandComplete:
                    //On complete icon clicked - initiate unlock now.
                    StartTransitionToRoom();
                    break;
            }
        }

        /// <summary>
        /// The base class never starts an expansion; subclasses override this to decide.
        /// </summary>
        public virtual bool CheckForExpandStart(bool canExpandX, bool canExpandY, int blockIndex)
        {
            return false;
        }

        public virtual void ExpandEnded()
        { }

        /// <summary>
        /// UpdateCameraController has an empty body in this class, so the base version has no
        /// visible effect.
        /// </summary>
        public virtual void UpdateExpand()
        {
            UpdateCameraController();
        }

        /// <summary>
        /// The flag is stored first because UpdateAutoHiders reads activated instead of its
        /// argument.
        /// </summary>
        public virtual void SetActiveState(bool state)
        {
            activated = state;

            UpdateActiveRoomToggles(state);
            UpdateAutoHiders();

            if (state)
            {
                // The activated or deactivated event carries roomName, which is null when there is
                // no conductor.
                UpdateCameraController();
                if (onRoomActivatedEvent != null)
                    onRoomActivatedEvent(roomName);
            }
            else
            {
                if (onRoomDeactivatedEvent != null)
                    onRoomDeactivatedEvent(roomName);
            }
        }

        /// <summary>
        /// Acts only when the state changes, so calling again with the same state and a new
        /// timeLeft does not restart the pending timer. The expand icon shows in Available (level
        /// sprite) and Complete (complete sprite), and the pending timer icon shows only in
        /// Pending.
        /// </summary>
        public virtual void SetExpandAvailableState(ExpandAvailabilityState state, float timeLeft)
        {
            if (expandAvailabilityState != state)
            {
                expandAvailabilityState = state;

                //Expand button.
                if (expandOverheadIcon != null && expandOverheadIcon.instance != null)
                {
                    switch (state)
                    {
                        case ExpandAvailabilityState.None:
                            expandOverheadIcon.icon.gameObject.SetActive(false);
                            break;

                        case ExpandAvailabilityState.ExpandAvailable:
                            //Pick expand available icon.
                            if (expandAvailableIcons != null && expandAvailableIcons.Length > 0)
                                expandOverheadIcon.instance.iconSprite = expandAvailableIcons[Mathf.Clamp(expandLevel, 0, expandAvailableIcons.Length - 1)];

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

                //Pending time icon.
                if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null)
                {
                    switch (state)
                    {
                        case ExpandAvailabilityState.None:
                            expandPendingOverheadIcon.icon.gameObject.SetActive(false);
                            break;

                        case ExpandAvailabilityState.ExpandAvailable:
                            expandPendingOverheadIcon.icon.gameObject.SetActive(false);
                            break;

                        case ExpandAvailabilityState.ExpandPending:
                            // The deadline is the current UTC time plus timeLeft seconds, so 90
                            // gives 90 seconds from now. Clicking the icon calls StartExpand, and
                            // OnPendingExpandIconTimerComplete runs when the time is up.
                            expandPendingOverheadIcon.instance.SetData(DateTime.UtcNow.Add(TimeSpan.FromSeconds(timeLeft)), StartExpand, true, OnPendingExpandIconTimerComplete);
                            expandPendingOverheadIcon.icon.gameObject.SetActive(true);
                            break;

                        case ExpandAvailabilityState.ExpandComplete:
                            expandPendingOverheadIcon.icon.gameObject.SetActive(false);
                            break;
                    }
                }
            }
        }

        public virtual void TransitionToUnlockedRoom()
        {
            StartTransitionToRoom();
        }

        /// <summary>
        /// These zone queries forward to the conductor and need one to exist; the bool result
        /// reports whether the zone was handled.
        /// </summary>
        public virtual bool GetZoneCenter(string zoneName, out Vector3 position)
        {
            return roomConductor.GetZoneCenter(zoneName, out position);
        }

        public virtual bool GetZoneCenterLocal(string zoneName, out Vector3 position)
        {
            return roomConductor.GetZoneCenterLocal(zoneName, out position);
        }

        public virtual bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
        {
            return roomConductor.GenerateRandomPointInsideZone(zoneName, out position);
        }

        public virtual bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition)
        {
            return roomConductor.GenerateRandomLocalPointInsideZone(zoneName, out localPosition);
        }

        public virtual bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
        {
            return roomConductor.GenerateRandomPointInsideZone(zoneName, out position, out rotation);
        }

        public virtual bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation)
        {
            return roomConductor.GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out rotation);
        }

        public virtual EquipmentPlacement FindFreeSpaceForEquipment(RoomCoordinates objectSize)
        {
            // Searches the full current room area, copied into a new RoomCoordinates, for a spot
            // the size of objectSize.
            return roomConductor.FindFreeSpace(new RoomCoordinates(roomConductor.roomSize.x, roomConductor.roomSize.y), objectSize);
        }

        /// <summary>
        /// Without a lockedView the message only goes to the log as a warning.
        /// </summary>
        public virtual void ShowLockedView(string message)
        {
            if (lockedView != null)
            {
                lockedView.description = message;
                lockedView.Show();
            }
            else
                Debug.LogWarningFormat("No 'Locked View' set for RoomView {0}. Message: '{1}'.", gameObject.name, message);
        }

        int IRoomView.GetRoomZonesCount(string zoneNamePrefix)
        {
            // Counts zones whose name starts with the prefix, and returns 0 when there is no
            // conductor.
            return roomConductor == null ? 0 :
                roomConductor.zones.Count(x => x.name.StartsWith(zoneNamePrefix));
        }

        protected void UpdateAutoHiders()
        {
            // AutoHiders are enabled only while the room is active.
            if (autoHiders != null && autoHiders.Length > 0)
            {
                foreach (var autoHider in autoHiders)
                    autoHider.enabled = activated;
            }
        }

        protected virtual void UpdateActiveRoomToggles(bool state)
        {
            if (activeRoomToggles != null && activeRoomToggles.Length > 0)
            {
                foreach (var toggles in activeRoomToggles)
                {
                    if (toggles.gameObject != null)
                        toggles.gameObject.SetActive(state ^ toggles.invert);
                }
            }
        }

        protected void TransitionCameraTo(Vector3 position, Action<bool> onComplete = null)
        {
            // Only the x and z of the target are passed to the camera; y is dropped.
            CameraController.instance.AutoMoveTo(position.x, position.z, onComplete);
        }

        protected void OnCannotExpand()
        {
            if (onCannotExpand != null)
                onCannotExpand();
        }

        /// <summary>
        /// Asks a listener whether the room can be entered. If the answer is no, an unlock request
        /// with level -1 is sent instead. If nothing listens for the check, nothing is requested
        /// and onComplete gets false. On success the camera moves to homeFocusPosition and passes
        /// onComplete along.
        /// </summary>
        public void StartTransitionToRoom(Action<bool> onComplete)
        {
            bool shouldTransition = false;
            if (transitionToRoomCheckRequest != null)
            {
                shouldTransition = transitionToRoomCheckRequest(roomConductor.roomSetupDataInfo.name);

                if (!shouldTransition && roomUnlockRequest != null)
                    roomUnlockRequest(roomConductor.roomSetupDataInfo.name, -1);
            }

            if (shouldTransition)
                TransitionCameraTo(homeFocusPosition, onComplete);
            else if (onComplete != null)
                onComplete(false);
        }

        public void StartTransitionToRoom()
        {
            StartTransitionToRoom(null);
        }

        public bool SendPrepareToExpandRequest()
        {
            // Returns false when nothing is subscribed, otherwise the listener's answer.
            return prepareToExpandRequest != null && prepareToExpandRequest(roomConductor.roomSetupDataInfo.name);
        }

        public void RequestStartExpand(int blockIndex)
        {
            // StartExpand passes -1 as the block index.
            if (startExpandRequest != null)
                startExpandRequest(roomConductor.roomSetupDataInfo.name, blockIndex);
        }

        public void RequestUnlock()
        {
            if (roomUnlockRequest != null)
                roomUnlockRequest(roomConductor.roomSetupDataInfo.name, -1);
        }

        /// <summary>
        /// Same as RequestUnlock() but names the expand level wanted, where the parameterless
        /// version sends -1.
        /// </summary>
        public void RequestUnlock(int desiredExpandLevel)
        {
            if (roomUnlockRequest != null)
                roomUnlockRequest(roomConductor.roomSetupDataInfo.name, desiredExpandLevel);
        }

        /// <summary>
        /// Example: entering trigger A (count 1) requests activation, entering B makes 2, leaving A
        /// makes 1, and leaving B (0) requests deactivation.
        /// </summary>
        public void RoomZoneTriggerEnter()
        {
            ++activeRoomTriggersCount;
            if (activeRoomTriggersCount == 1)
            {
                if (activateRoomRequest != null)
                    activateRoomRequest(roomConductor.roomSetupDataInfo.name);
            }
        }

        public void RoomZoneTriggerExit()
        {
            --activeRoomTriggersCount;
            if (activeRoomTriggersCount == 0)
            {
                if (deactivateRoomRequest != null)
                    deactivateRoomRequest(roomConductor.roomSetupDataInfo.name);
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            // In edit mode no base setup, scanning or icon creation happens.
            if (Application.isPlaying)
            {
                base.Start();

                FindAllObjects();

                // Without iconAttachment neither icon is created and no warning is logged. Each
                // icon follows iconAttachment through a DynamicWorldPositionProvider.
                if (iconAttachment != null)
                {
                    if (expandOverheadIcon != null && expandOverheadIcon.prefab != null)
                    {
                        expandOverheadIcon.Instantiate(this);
                        // Only the expand icon gets a click listener here; the pending icon gets
                        // its click callback later through SetData.
                        expandOverheadIcon.instance.onClick.AddListener(StartExpand);
                        expandOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider(iconAttachment);
                    }
                    else Debug.LogWarningFormat("{0}: Missing Expand Overhead UI Icon prefab.", GetType().Name);

                    if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.prefab != null)
                    {
                        expandPendingOverheadIcon.Instantiate(this);
                        expandPendingOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider(iconAttachment);
                    }
                    else Debug.LogWarningFormat("{0}: Missing Expand Pending Overhead UI Icon prefab.", GetType().Name);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes the floor handlers from every floor-tagged router still under this
            // object, including inactive ones.
            var pointerRouters = GetComponentsInChildren<IPointerEventsRouter>(true);
            if (pointerRouters != null)
            {
                foreach (var pointerRouter in pointerRouters)
                {
                    if (pointerRouter != null && pointerRouter.gameObject.CompareTag(roomFloorTag))
                    {
                        pointerRouter.onPointerClick -= OnFloorPointerClick;
                        pointerRouter.onPointerDown -= OnFloorPointerDown;
                        pointerRouter.onPointerUp -= OnFloorPointerUp;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after injection so the injected activator can refer back to this view.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            MyActivator.View = this;
        }

        private GUIRoot GetGUI()
        {
            if (gui_ != null)
                return gui_;

            // Needs a scene object named _GUIRoot; the result is cached after the first lookup.
            var gameObject = GameObject.Find("_GUIRoot");
            gui_ = gameObject.GetComponent<GUIRoot>();
            return gui_;
        }

        private void FindAllObjects()
        {
            // Without the includeInactive flag, only AutoHiders on active objects are found,
            // unlike the pointer routers below.
            autoHiders = transform.GetComponentsInChildren<AutoHider>();

            var pointerRouters = GetComponentsInChildren<IPointerEventsRouter>(true);
            if (pointerRouters != null)
            {
                foreach (var pointerRouter in pointerRouters)
                {
                    if (pointerRouter.gameObject.CompareTag(roomFloorTag))
                    {
                        // Removing before adding keeps each handler subscribed exactly once,
                        // however many times SetNewSize triggers a rescan.
                        pointerRouter.onPointerClick -= OnFloorPointerClick;
                        pointerRouter.onPointerDown -= OnFloorPointerDown;
                        pointerRouter.onPointerUp -= OnFloorPointerUp;
                        pointerRouter.onPointerClick += OnFloorPointerClick;
                        pointerRouter.onPointerDown += OnFloorPointerDown;
                        pointerRouter.onPointerUp += OnFloorPointerUp;
                    }
                }
            }
        }

        private void UpdateCameraController()
        {
        }

        private void OnFloorPointerClick(PointerEventData pointerEventData)
        {
            // Floor input is forwarded only while the room is active; otherwise the pointer event
            // is dropped.
            if (activated && floorPointerClickEvent != null)
                floorPointerClickEvent(pointerEventData, roomConductor.roomSetupDataInfo.name);
        }

        private void OnFloorPointerDown(PointerEventData pointerEventData)
        {
            if (activated && floorPointerDownEvent != null)
                floorPointerDownEvent(pointerEventData, roomConductor.roomSetupDataInfo.name);
        }

        private void OnFloorPointerUp(PointerEventData pointerEventData)
        {
            if (activated && floorPointerUpEvent != null)
                floorPointerUpEvent(pointerEventData, roomConductor.roomSetupDataInfo.name);
        }

        /// <summary>
        /// When the pending timer expires, the pending icon is hidden. Only if the expand icon
        /// exists does it switch to the complete sprite and the state become ExpandComplete;
        /// otherwise the state stays ExpandPending.
        /// </summary>
        private void OnPendingExpandIconTimerComplete()
        {
            expandPendingOverheadIcon.icon.gameObject.SetActive(false);

            if (expandOverheadIcon != null && expandOverheadIcon.instance != null)
            {
                expandOverheadIcon.instance.iconSprite = expandCompleteIcon;
                expandOverheadIcon.icon.gameObject.SetActive(true);

                expandAvailabilityState = ExpandAvailabilityState.ExpandComplete;
            }
        }

        /// <summary>
        /// Raised by SetActiveState with the room's name.
        /// </summary>
        public event RoomDeactivatedEvent onRoomDeactivatedEvent;
        public event RoomActivatedEvent onRoomActivatedEvent;
    }
}
