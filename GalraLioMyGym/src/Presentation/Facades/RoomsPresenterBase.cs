/*
 * Base room presenter that collects the scene's room views into a name-keyed dictionary and
 * connects them to the room logic. Awake builds the dictionary. Subscribe switches off the
 * conductor-backed rooms and listens to the logic. Start binds the presenter as
 * IClubInteractionProvider and hooks the view request events, and OnDestroy unhooks them.
 * Activation requests from views go through a candidate list to the logic. The logic's activation
 * events then set _activeRoomName and toggle each room's Activator. Floor pointer events are
 * re-raised, and clicks are turned into room coordinates and sent to the InteractionHub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Facades {
    public abstract class RoomsPresenterBase : BasePresenter<IPresentationClub, IRoomManager>, IPresentationClub,
                                               IClubInteractionProvider {
        /// <summary>
        /// Scene object that InitRooms finds with GameObject.Find; it must carry a GameObjectsArray
        /// listing the room objects.
        /// </summary>
        public static readonly string roomsRootObjectName = "_Rooms";
        public GameObject wallFloorTexturesPrefab;

        /// <summary>
        /// An empty string means no room is active; activeRoom then returns null.
        /// </summary>
        protected string _activeRoomName = string.Empty;
        /// <summary>
        /// Rooms whose views asked for activation and have not asked for deactivation. The last
        /// element is the one activated again after a deactivation request.
        /// </summary>
        protected List<RoomType> activeRoomCandidates = new List<RoomType>(8);
        /// <summary>
        /// Keys are the setup data name for conductor-backed rooms and the GameObject name
        /// otherwise. RoomType lookups use the enum name, so they match only when the key equals
        /// it.
        /// </summary>
        protected Dictionary<string, IRoomView> rooms;
        [Inject]
        public StyleUpdated StyleUpdated { get; set; }

        [Inject]
        public InteractionHub InteractionHub { get; set; }
        
        public event FloorPointerClickEvent onFloorPointerClick;
        public event FloorPointerDownEvent onFloorPointerDown;
        public event FloorPointerUpEvent onFloorPointerUp;
        public event Providers.RoomResizedEvent onRoomResizedEvent;
        public event Providers.RoomDeactivatedEvent onRoomDeactivatedEvent;
        public event Providers.RoomActivatedEvent onRoomActivatedEvent;

        IDictionary<string, IRoomView> IClubInteractionProvider.rooms => rooms;

        public IRoomView activeRoom => _activeRoomName != string.Empty ? GetRoom(_activeRoomName) : null;
        
        string IClubInteractionProvider.activeRoomName => _activeRoomName;

        /// <summary>
        /// Rooms without a RoomConductor are left out.
        /// </summary>
        public IEnumerable<IRoomSetupDataInfo> RoomsSetupDataInfo =>
            rooms.Values
                .Where(room => room.RoomConductor != null)
                .Select(room => room.RoomConductor.RoomSetupDataInfo);

        public override void Subscribe(IRoomManager logic)
        {
            base.Subscribe(logic);
            foreach (var room in rooms.Values)
            {
                if (room.RoomConductor != null)
                {
                    // Conductor-backed rooms start inactive until the logic reports their
                    // activation.
                    room.Activator.SetActiveState(false);
                }
                // Re-raises each view's activation events as this presenter's own events.
                room.onRoomActivatedEvent += (roomName) =>
                {
                    onRoomActivatedEvent?.Invoke(roomName);
                };
                room.onRoomDeactivatedEvent += (roomName) =>
                {
                    onRoomDeactivatedEvent?.Invoke(roomName);
                };
            }

            logic.onRoomActivatedEvent += OnRoomActivatedEvent;
            logic.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
        }

        public override void Unsubscribe(IRoomManager logic)
        {
            base.Unsubscribe(logic);
            logic.onRoomActivatedEvent -= OnRoomActivatedEvent;
            logic.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
            // Cleared after base.Unsubscribe, so logic is still set while the base runs.
            this.logic = null;
        }

        protected override void Awake()
        {
            base.Awake();
            // InitRooms returns one entry per object in the "_Rooms" array.
            var presentationRooms = InitRooms();
            rooms = new Dictionary<string, IRoomView>(presentationRooms.Length);
            foreach (var room in presentationRooms)
            {
                var roomName = room.RoomConductor != null ? room.RoomConductor.RoomSetupDataInfo.name : room.RoomObject.name;
                // Two rooms resolving to the same name make Add throw.
                rooms.Add(roomName, room);
            }
        }

        protected override void Start() {
            base.Start();

            // BIND here for usage in other Presenters from other Observers
            Binder.Bind<IClubInteractionProvider>().ToValue(this);

            // Any equipment destruction dispatches StyleUpdated through UpdateStyle.
            equipmentInteractionProvider.onEquipmentDestroyed += OnEquipmentDestroyed;
            // hook up the rooms
            foreach (var room in rooms.Values)
            {
                room.deactivateRoomRequest += OnDeactivateRoomRequest;
                room.activateRoomRequest += OnActivateRoomRequest;
                room.floorPointerClickEvent += OnFloorPointerClick;
                room.floorPointerDownEvent += OnFloorPointerDown;
                room.floorPointerUpEvent += OnFloorPointerUp;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            equipmentInteractionProvider.onEquipmentDestroyed -= OnEquipmentDestroyed;
            // unhook the rooms
            foreach (var room in rooms.Values)
            {
                room.deactivateRoomRequest -= OnDeactivateRoomRequest;
                room.activateRoomRequest -= OnActivateRoomRequest;
                room.floorPointerClickEvent -= OnFloorPointerClick;
                room.floorPointerDownEvent -= OnFloorPointerDown;
                room.floorPointerUpEvent -= OnFloorPointerUp;
            }
        }

        public void SetSize(string roomName, int expandLevel, RoomCoordinates newSize,
                            List<RoomBlock> unlockedBlocks, bool animate) {
            // An unknown room name is ignored, and onRoomResizedEvent is not raised.
            if (rooms.TryGetValue(roomName, out var roomView)) {
                roomView.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
                onRoomResizedEvent?.Invoke(roomName, newSize);
            }
        }
        
        public int GetRoomZonesCount(string roomName, string zoneNamePrefix) {
            if (rooms.TryGetValue(roomName, out var view))
            {
                // Returns -1 below when the room name is unknown.
                return view.GetRoomZonesCount(zoneNamePrefix);
            }
            else
            {
                return -1;
            }
        }
        
        public IRoomView GetRoom(RoomType type) {
            // The key is the enum name, for example RoomType.JuiceBar looks up "JuiceBar", and
            // null is returned when absent.
            rooms.TryGetValue(type.ToString(), out var result);
            return result;
        }

        /// <summary>
        /// Empty hook; subclasses override it to show the unlock message.
        /// </summary>
        public virtual void ShowGymUnlockMessage(string title, string message, RoomType roomname,
                                                 ISkippable skippable) {
        }
        
        public virtual void ShowGymUnlockMessage(string title, string message, RoomType roomName, Cost cost) {
        }

        public IRoomView GetRoom(string roomName)
        {
            rooms.TryGetValue(roomName, out var result);
            return result;
        }

        public IRoomView GetRoomOfType(RoomType roomType)
        {
            // Rooms without a conductor are skipped; returns null when no room has that type.
            return rooms.Values
                .Where(room => room.RoomConductor != null && room.RoomConductor.RoomSetupDataInfo.roomType == roomType)
                .FirstOrDefault();
        }

        /// <summary>
        /// For a known room, onComplete is left to the view's transition. For an unknown name it is
        /// invoked with false at once, and the method returns false.
        /// </summary>
        public bool TransitionToRoomRequest(string roomName, Action<bool> onComplete = null) {
            if (rooms.TryGetValue(roomName, out var roomView)) {
                roomView.StartTransitionToRoom(onComplete);
                return true;
            }
            else
            {
                onComplete?.Invoke(false);
                return false;
            }
        }

        public void AllowRoomsActivation(bool allow){
            logic.AllowRoomsActivation(allow);
        }

        public void UpdateStyle()
        {
            StyleUpdated.Dispatch();
        }

        /// <summary>
        /// Acts only while some room is active; it then clears the active name and switches off the
        /// named room's Activator.
        /// </summary>
        protected virtual void OnRoomDeactivatedEvent(RoomType roomName) {
            if (_activeRoomName != string.Empty) {
                if (rooms.TryGetValue(roomName.ToString(), out var roomView)) {
                    _activeRoomName = string.Empty;
                    roomView.Activator.SetActiveState(false);
                }
            }
        }

        protected virtual void OnRoomActivatedEvent(RoomType roomName) {
            // Active room should be deactivated before new room will be activated OR
            // previous request to room activation was not arrived.
            if (_activeRoomName != string.Empty && _activeRoomName != roomName.ToString()) {
                // Only a warning: activation still proceeds below, and the old room's Activator is
                // not switched off here.
                Debug.LogWarningFormat(
                    "Trying to activate room while another room is still active (old room: {0}, new room: {1})!",
                    _activeRoomName, roomName);
            }
            
            if (rooms.TryGetValue(roomName.ToString(), out var roomView)) {
                _activeRoomName = roomName.ToString();
                roomView.Activator.SetActiveState(true);
            }
        }

        /// <summary>
        /// Returns null when the root object is missing or has no GameObjectsArray, or when the
        /// array is empty. Entries are null for objects without an IRoomView component.
        /// </summary>
        protected static IRoomView[] InitRooms()
        {
            IRoomView[] rooms = null;
            var roomsRootObject = GameObject.Find(roomsRootObjectName);
            if (roomsRootObject != null) {
                var containerWithRooms = roomsRootObject.GetComponent<GameObjectsArray>();
                if (containerWithRooms != null && containerWithRooms.array.Length > 0) {
                    rooms = new IRoomView[containerWithRooms.array.Length];
                    for (int i = 0; i < containerWithRooms.array.Length; ++i) {
                        var presentationRoom = containerWithRooms.array[i].GetComponent<IRoomView>();
                        rooms[i] = presentationRoom;
                    }
                }
            }
            return rooms;
        }

        void OnActivateRoomRequest(RoomType type)
        {
            string roomName = type.ToString();
            // A repeated request moves the type to the end. For example, [Gym, Pool] with a Gym
            // request is sorted to [Pool, Gym]. A new type is appended instead.
            if (activeRoomCandidates.Contains(type))
            {
                if (activeRoomCandidates.Count > 1)
                    activeRoomCandidates.Sort((x, y) => x == type ? 1 : (y == type ? -1 : 0));
            }
            else
            {
                activeRoomCandidates.Add(type);
            }
            // The logic is asked only when the room is not already the active one.
            if (_activeRoomName != roomName) {
                logic.ActivateRoom(type);
            }
        }

        void OnDeactivateRoomRequest(RoomType roomName)
        {
            if (activeRoomCandidates.Contains(roomName))
            {
                activeRoomCandidates.Remove(roomName);
            }
             
            // Only the active room is sent to the logic as a deactivation request; for other rooms
            // this only updates the candidate list.
            if (_activeRoomName == roomName.ToString()) {
                logic.DeactivateRoomRequest(roomName);
            }

            // try to apply another top room
            if (activeRoomCandidates.Count > 0)
            {
                // Activates the newest remaining candidate. For example, [Pool, Gym] with Gym
                // active and a Gym deactivation gives [Pool], deactivates Gym and then activates
                // Pool.
                logic.ActivateRoom(activeRoomCandidates[activeRoomCandidates.Count - 1]);
            }
        }

        void OnFloorPointerClick(PointerEventData pointerEventData, RoomType roomName) {
            // Listeners are notified before the checks below, even when no interaction event is
            // sent.
            onFloorPointerClick?.Invoke(pointerEventData, roomName);
            
            var point = pointerEventData.pointerPressRaycast.worldPosition;
            // Coordinates come from the active room, not from the room named in the event.
            var currentRoom = activeRoom;
            if (currentRoom == null || currentRoom.RoomConductor == null) {
                return;
            }
            var transform = currentRoom.RoomObject.transform;
            // Moves the world hit point into the room's local space before the conductor rounds it
            // to room coordinates.
            var localPoint = transform.InverseTransformPoint(point);
            RoomCoordinates coords = currentRoom.RoomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(localPoint); 
            CoordinatesDestination destination = new CoordinatesDestination(coords);
            
            InteractionHub.ReceiveEvent(new FloorClickedInteractionEvent()
            {
                EventData = pointerEventData,
                View = roomName,
                Destination = destination
            });
        }

        void OnFloorPointerDown(PointerEventData pointerEventData, RoomType roomName) {
            onFloorPointerDown?.Invoke(pointerEventData, roomName);
        }

        void OnFloorPointerUp(PointerEventData pointerEventData, RoomType roomName) {
            onFloorPointerUp?.Invoke(pointerEventData, roomName);
        }

        void OnEquipmentDestroyed(Int32 equipmentId)
        {
            UpdateStyle();
        }
    }

    /// <summary>
    /// Payload that InteractionHub receives for a floor click: the pointer data, the clicked room
    /// type and the coordinate destination.
    /// </summary>
    public class FloorClickedInteractionEvent : IInteractionEvent<RoomType>
    {
        public PointerEventData EventData { get; set; }
        public RoomType View { get; set; }
        public Destination Destination { get; set; }
    }
}
