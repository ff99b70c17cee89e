using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Party;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Timeline;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Presentation.Utils;
using GalraLio.MyGym.Presentation.Utils.Attributes;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
	/// <summary>
	/// Base class for presentation club implementations.
	/// </summary>
	public abstract class PresentationClubBase : BasePresenter<IPresentationClub, ILogicRoomManager>,
		IPresentationClub, IClubInteractionProvider, IActivateDeactiavateWatchable
	{
		/// <summary>
		/// Name of the scene object that InitRooms finds with GameObject.Find; the room objects
		/// come from its GameObjectsArray component.
		/// </summary>
		public static readonly string roomsRootObjectName = "_Rooms";

		public GameObject wallFloorTexturesPrefab;

		/// <summary>
		/// Keyed by the conductor's setup name, or by the GameObject name for rooms without a
		/// conductor; built in Awake.
		/// </summary>
		protected Dictionary<string, IRoomView> rooms;

		/// <summary>
		/// Name of the currently active room.
		/// </summary>
		protected string _activeRoomName = string.Empty;

		/// <summary>
		/// List of room that can become active if the current one becomes inactive.
		/// 
		/// Last element is the front most one which has the highest priority.
		/// </summary>
		protected List<string> activeRoomCandidates = new List<string>(8);

		/// <summary>
		/// Read from wallFloorTexturesPrefab in Awake; an index into its array is the texture index
		/// used by IsIdxFloor, IsIdxWall, SetWall and SetFloor.
		/// </summary>
		protected WallFloorTextures wallFloorTextures;

		protected int wasStylePoints = -1;

		protected int wasFitPoints = -1;

		public event FloorPointerClickEvent onFloorPointerClick;

		public event FloorPointerDownEvent onFloorPointerDown;

		public event FloorPointerUpEvent onFloorPointerUp;

		public event RoomResizedEvent onRoomResizedEvent;

		public event RoomDeactivatedEvent onRoomDeactivatedEvent;

		public event RoomActivatedEvent onRoomActivatedEvent;

		[Inject]
		public Core.Strange.Signals.StyleUpdated StyleUpdated { get; set; }

		#region IClubInteractionProvider

		/// <summary>
		/// Hands out the live dictionary itself, so callers see every room this presenter holds.
		/// </summary>
		IDictionary<string, IRoomView> IClubInteractionProvider.rooms { get { return rooms; } }

		IRoomView IClubInteractionProvider.activeRoom
		{
			// An empty name means no room is active, which gives null here.
			get { return _activeRoomName != string.Empty ? GetRoom(_activeRoomName) : null; }
		}

		string IClubInteractionProvider.activeRoomName { get { return _activeRoomName; } }

		bool IClubInteractionProvider.isInEditMode { get { return logic.isEditMode; } }

		#endregion IClubInteractionProvider

		#region BasePresenter

		/// <summary>
		/// Needs rooms from Awake. Only rooms with a conductor send setup data to logic and start
		/// deactivated, but every room gets forwarders that re-raise its own activation events from
		/// this presenter.
		/// </summary>
		public override void Subscribe(ILogicRoomManager logic)
		{
			base.Subscribe(logic);

			List<IRoomSetupDataInfo> roomSetups = new List<IRoomSetupDataInfo>(rooms.Count);

			// Set Room info
			foreach (var room in rooms.Values)
			{
				// Pass Room information to logic
				if (room.roomConductor != null)
				{
					roomSetups.Add(room.roomConductor.roomSetupDataInfo);

					room.Activator.SetActiveState(false);
				}

				// Register event forwarders for each room
				room.onRoomActivatedEvent += roomName => onRoomActivatedEvent?.Invoke(roomName);
				room.onRoomDeactivatedEvent += roomName => onRoomDeactivatedEvent?.Invoke(roomName);
			}

			// Logic learns only about rooms that have a conductor; the others stay unknown to it.
			logic.RegisterRooms(roomSetups);

			logic.onRoomActivatedEvent += OnRoomActivatedEvent;
			logic.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
		}

		public override void Unsubscribe(ILogicRoomManager logic)
		{
			base.Unsubscribe(logic);

			logic.onRoomActivatedEvent -= OnRoomActivatedEvent;
			logic.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;

			// After this, AllowRoomsActivation and the room request handlers need a new Subscribe
			// before they can reach logic again.
			this.logic = null;
		}

		protected override void Awake()
		{
			base.Awake();

			// The prefab must carry a WallFloorTextures component.
			wallFloorTextures = wallFloorTexturesPrefab.GetComponent<WallFloorTextures>();

			IRoomView[] roomViews = InitRooms();
			rooms = new Dictionary<string, IRoomView>(roomViews.Length);
			foreach (var view in roomViews)
			{
				string roomName = view.roomConductor != null ? view.roomConductor.roomSetupDataInfo.name :
					view.roomObject.name;

				// Dictionary.Add throws on a repeated key, so every room name must be unique.
				rooms.Add(roomName, view);
			}
		}

		/// <summary>
		/// Room and equipment events are hooked here, after Awake has filled rooms; OnDestroy
		/// removes the same handlers.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			equipmentInteractionProvider.onEquipmentStateChanged += OnEquipmentStateChanged;
			equipmentInteractionProvider.onEquipmentDestroyed += OnEquipmentDestroyed;

			foreach (var room in rooms.Values)
			{
				room.deactivateRoomRequest += OnDeactivateRoomRequest;
				room.activateRoomRequest += OnActivateRoomRequest;
				room.floorPointerClickEvent += OnFloorPointerClick;
				room.floorPointerDownEvent += OnFloorPointerDown;
				room.floorPointerUpEvent += OnFloorPointerUp;
			}

			wasStylePoints = -1;

			wasFitPoints = -1;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			equipmentInteractionProvider.onEquipmentStateChanged -= OnEquipmentStateChanged;
			equipmentInteractionProvider.onEquipmentDestroyed -= OnEquipmentDestroyed;

			foreach (var room in rooms.Values)
			{
				room.deactivateRoomRequest -= OnDeactivateRoomRequest;
				room.activateRoomRequest -= OnActivateRoomRequest;
				room.floorPointerClickEvent -= OnFloorPointerClick;
				room.floorPointerDownEvent -= OnFloorPointerDown;
				room.floorPointerUpEvent -= OnFloorPointerUp;
			}
		}

		#endregion BasePresenter

		#region IPresentationClub

		/// <summary>
		/// An unknown room name is ignored and raises no resize event; the event fires only after
		/// the view has applied the new size.
		/// </summary>
		public void SetSize(string roomName, int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks,
			bool animate)
		{
			IRoomView room;
			if (rooms.TryGetValue(roomName, out room))
			{
				room.SetNewSize(expandLevel, newSize, unlockedBlocks, animate); // Let the view class calculate new size

				onRoomResizedEvent?.Invoke(roomName, newSize);
			}
		}

		/// <summary>
		/// The room name plays no part here; the answer depends only on whether the texture set at
		/// idx has a floor sprite. With a 3-entry array, idx 3 gives false.
		/// </summary>
		public bool IsIdxFloor(string roomName, int idx)
		{
			if (wallFloorTextures.array.Length > idx)
			{
				var set = wallFloorTextures.array[idx];
				if (set.floor != null)
				{
					return true;
				}
			}

			return false;
		}

		public bool IsIdxWall(string roomName, int idx)
		{
			if (wallFloorTextures.array.Length > idx)
			{
				var set = wallFloorTextures.array[idx];
				if (set.wall != null)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// An unknown room or an idx past the array end does nothing; the set's wall sprite is
		/// passed on whatever it holds.
		/// </summary>
		public void SetWall(string roomName, int idx)
		{
			if (rooms.ContainsKey(roomName))
			{
				if (wallFloorTextures.array.Length > idx)
				{
					var set = wallFloorTextures.array[idx];

					rooms[roomName].SetWallsSprite(set.wall);
				}
			}
		}

		public void SetFloor(string roomName, int idx)
		{
			if (rooms.ContainsKey(roomName))
			{
				if (wallFloorTextures.array.Length > idx)
				{
					var set = wallFloorTextures.array[idx];

					rooms[roomName].SetFloorSprite(set.floor);
				}
			}
		}

		/// <summary>
		/// -1 marks an unknown room, so it can't be confused with a room that has 0 matching zones.
		/// </summary>
		public int GetRoomZonesCount(string roomName, string zoneNamePrefix)
		{
			IRoomView roomView;
			if (rooms.TryGetValue(roomName, out roomView))
			{
				return roomView.GetRoomZonesCount(zoneNamePrefix);
			}
			return -1;
		}

		/// <summary>
		/// Does nothing here; derived presenters can override it.
		/// </summary>
		public virtual void ShowGymUnlockMessage(string title, string message, string roomname, Core.Timer.TimerFloat timer)
		{

		}

		public virtual void ShowGymUnlockMessage(string title, string message, string roomName, Data.Cost cost)
		{

		}

		public IRoomView GetRoom(string roomName)
		{
			IRoomView roomView;
			rooms.TryGetValue(roomName, out roomView);

			return roomView;
		}

		/// <summary>
		/// Rooms without a conductor are skipped; with several matches, the first in dictionary
		/// enumeration order wins, and null comes back if none match.
		/// </summary>
		public IRoomView GetRoomOfType(RoomType roomType)
		{
			return rooms.Values.Where(room => room.roomConductor != null && room.roomConductor.roomSetupDataInfo.roomType == roomType).FirstOrDefault();
		}

		/// <summary>
		/// For a known room, true is returned once the transition starts and the view decides when
		/// onComplete runs; for an unknown room, onComplete(false) is called at once and false is
		/// returned.
		/// </summary>
		public bool TransitionToRoomRequest(string roomName, System.Action<bool> onComplete = null)
		{
			IRoomView roomView;
			if (rooms.TryGetValue(roomName, out roomView))
			{
				roomView.StartTransitionToRoom(onComplete);

				return true;
			}
			else
			{
				onComplete?.Invoke(false);
			}

			return false;
		}

		public void AllowRoomsActivation(bool allow)
		{
			logic.AllowRoomsActivation(allow);
		}

		public void UpdateStyle()
		{
			// StyleUpdated is filled by injection and must be set before any style update.
			StyleUpdated.Dispatch();
		}

		#endregion IPresentationClub

		#region Event Handlers

		/// <summary>
		/// Acts only while some room is active. The active name is cleared for any known room name,
		/// even one that differs from the active room, and the style is updated even when the name
		/// is unknown.
		/// </summary>
		protected virtual void OnRoomDeactivatedEvent(string roomName)
		{
			if (_activeRoomName != string.Empty)
			{
				IRoomView roomView;
				if (rooms.TryGetValue(roomName, out roomView))
				{
					_activeRoomName = string.Empty;
					roomView.Activator.SetActiveState(false);
				}

				UpdateStyle();
			}
		}

		protected virtual void OnRoomActivatedEvent(string roomName)
		{
			// The warning does not stop the switch: the new room becomes active and the old room's
			// Activator is left as it was.
			if (_activeRoomName != string.Empty && _activeRoomName != roomName)
			{
				Debug.LogWarningFormat("Trying to activate room while another room is still active (old room: {0}, new room: {1})!",
					_activeRoomName, roomName);
			}

			IRoomView roomView;
			if (rooms.TryGetValue(roomName, out roomView))
			{
				_activeRoomName = roomName;
				roomView.Activator.SetActiveState(true);

				UpdateStyle();
			}
		}

		#endregion Event Handlers

		/// <summary>
		/// Returns null when there is no _Rooms object, no GameObjectsArray or an empty array; an
		/// entry without an IRoomView component leaves a null slot.
		/// </summary>
		protected static IRoomView[] InitRooms()
		{
			IRoomView[] roomViews = null;

			var roomsGo = GameObject.Find(roomsRootObjectName);
			if (roomsGo != null)
			{
				var assigner = roomsGo.GetComponent<GameObjectsArray>();
				if (assigner != null && assigner.array.Length > 0)
				{
					roomViews = new IRoomView[assigner.array.Length];

					for (int idx = 0; idx < assigner.array.Length; idx++)
					{
						var roomView = assigner.array[idx].GetComponent<IRoomView>();
						roomViews[idx] = roomView;
					}
				}
			}

			return roomViews;
		}

		/// <summary>
		/// Handle request from room to be activated.
		/// </summary>
		private void OnActivateRoomRequest(string roomName)
		{
			if (activeRoomCandidates.Contains(roomName))
			{
				// Reorder list so that the view with the top most view is at the end
				if (activeRoomCandidates.Count > 1)
				{
					// The comparer ranks roomName above every other name, moving it to the end.
					// List.Sort is not stable, so the others may change order: with [A,B,C] and A
					// requested, the result ends in A, as [B,C,A] or [C,B,A].
					activeRoomCandidates.Sort((x, y) => x == roomName ? 1 : y == roomName ? -1 : 0);
				}
			}
			else
			{
				activeRoomCandidates.Add(roomName);
			}

			// A room that is already active is not requested again.
			if (_activeRoomName != roomName)
			{
				logic.ActivateRoomRequest(roomName);
			}
		}

		/// <summary>
		/// Handle request from room to be deactivated.
		/// </summary>
		private void OnDeactivateRoomRequest(string roomName)
		{
			// Removes the room, asks logic to deactivate it if it was active, then requests the
			// last remaining candidate. With [A,B] and B active, B's request leaves [A],
			// deactivates B and then requests A.
			if (activeRoomCandidates.Contains(roomName))
			{
				activeRoomCandidates.Remove(roomName);
			}

			if (_activeRoomName == roomName)
			{
				logic.DeactivateRoomRequest(roomName);
			}

			// Activate highest candidate
			if (activeRoomCandidates.Count > 0)
			{
				logic.ActivateRoomRequest(activeRoomCandidates[activeRoomCandidates.Count - 1]);
			}
		}

		/// <summary>
		/// The three floor pointer handlers re-raise room events from this presenter with the room
		/// name attached.
		/// </summary>
		private void OnFloorPointerClick(UnityEngine.EventSystems.PointerEventData pointerEventData, string roomName)
		{
			onFloorPointerClick?.Invoke(pointerEventData, roomName);
		}

		private void OnFloorPointerDown(UnityEngine.EventSystems.PointerEventData pointerEventData, string roomName)
		{
			onFloorPointerDown?.Invoke(pointerEventData, roomName);
		}

		private void OnFloorPointerUp(UnityEngine.EventSystems.PointerEventData pointerEventData, string roomName)
		{
			onFloorPointerUp?.Invoke(pointerEventData, roomName);
		}

		/// <summary>
		/// Any equipment destruction or state change triggers a style update; the id and states are
		/// not used.
		/// </summary>
		private void OnEquipmentDestroyed(int equipmentId)
		{
			UpdateStyle();
		}

		private void OnEquipmentStateChanged(int equipmentId, Data.Estate.EquipmentState oldState, Data.Estate.EquipmentState newState)
		{
			UpdateStyle();
		}
	}
}
