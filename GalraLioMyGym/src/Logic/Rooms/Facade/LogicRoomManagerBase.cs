/*
 * Owns the logic object of each room, keyed by its setup name, and tracks which room is active.
 * PrepareRooom builds each room from the presenter's setup data: Deserialize passes saved data,
 * and BindRoomsData passes null for any setup type still missing. OnPreLoad creates the room table
 * that both of them fill. The load hooks then activate the Club room, which raises the static and
 * instance events.
 */
namespace GalraLio.MyGym.Logic.Rooms.Facade
{
	#region Directives.

    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using Logic.Common.SkipLogic.Settings;
    using UnityEngine;
    using GalraLio.MyGym.Core.EventSystem;
    using GalraLio.MyGym.Core.Content;
	using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
	using GalraLio.MyGym.Logic.FacadesBase;
	using GalraLio.MyGym.Data;
	using GalraLio.MyGym.Data.Room;
	using GalraLio.MyGym.Logic.Serialization;
	using GalraLio.MyGym.Logic.Rooms.Types;
	using GalraLio.MyGym.Logic.Quests.Facade;
	using GalraLio.MyGym.Logic.JuiceBar.Facade;
	using GalraLio.MyGym.Logic.Persons;
	using GalraLio.MyGym.Logic.Tutorial;
	using GalraLio.MyGym.Logic.PlayerProfile;
	using GalraLio.MyGym.Logic.PlayerProfile.Facade;
	using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
	using GalraLio.MyGym.View.Rooms;

    #endregion.

    public abstract class LogicRoomManagerBase : LogicComponent<IPresentationClub, IRoomManager>, IRoomManager, ILogicRoomManager, IPersistent<RoomsSaveModel>, IPersistent
    {
		#region Serializable.

		/// <summary>
		/// Check rates handed to the City room's passerby spawning, editable in the Unity
		/// inspector.
		/// </summary>
		[SerializeField]
 		protected float passerbySpawnCheckRate = 5.0f;
 		[SerializeField] 
 		protected float passerbySpawnWarmupCheckRate = 0.5f;

		#endregion

		#region Injections.

     	[Inject]
     	public IPlayerProfileManager PlayerProfile { get; set; }

     	[Inject]
     	public LogicJuiceBar LogicJuiceBar { get; set; }

     	[Inject]
     	public LogicQuests LogicQuests { get; set; }

     	[Inject]
     	public IResourcesProvider ResourcesProvider { get; set; }

     	[Inject]
		public IRoomFactory RoomFactory { get; set; }
		
		#endregion.

		#region Events.

		public event RoomDeactivatedEvent onRoomDeactivatedEvent;
		public event RoomActivatedEvent onRoomActivatedEvent;
		public event RoomsExpandAvailabilityUpdatedEvent onRoomsExpandAvailabilityUpdatedEvent;

		public event Action<RoomType> OnRoomUnlockComplete;

		#endregion.

		#region Properties.

        public Priority LoadPriority => Priority.Simple;

		public Room ActiveRoom => _activeRoom; 

		public RoomCapacity RoomCapacity { get; private set; } 

		protected Dictionary<string, Room> Rooms { get; private set; }

        /// <summary>
        /// Built from balance data on first access, then served from the cached field.
        /// </summary>
        public ISkipSettings UnlockOrExpandSkipSettings => cachedUnlockOrExpandSkipSettings ?? (cachedUnlockOrExpandSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.Rooms.unlockOrExpandSkipSettings));

		#endregion.

		#region Overrides.

		protected override void PreStart()
		{
			base.PreStart();

			// Deserialize later replaces this with a fresh RoomCapacity once the rooms exist.
			RoomCapacity = new RoomCapacity(this);
			Binder.injector.Inject(RoomCapacity);
		}

		#endregion.

		#region Methods.
		#region Public.

		/// <summary>
		/// Falls back to a new NullRoom when nothing matches, so the caller never gets null.
		/// </summary>
		public Room Get<T>() where T : Room
		{
			return Rooms.Values.FirstOrDefault(logic => logic is T) ?? new NullRoom();
		}

		public Room Get(RoomType type)
		{
			return Rooms.Values.FirstOrDefault(logic => logic.Type == type) ?? new NullRoom();
		}
		
		public IRoomView GetView(RoomType type){
			return presenter.GetRoom(type);
		}

		public IEnumerable<Room> AllRooms => Rooms.Values;

		/// <summary>
		/// Before OnPreLoad creates Rooms, the name comes from the presenter's setup data instead.
		/// Either way the first match wins, and null means no room of that type.
		/// </summary>
		public string GetRoomNameOfType(RoomType roomType)
		{
			if(Rooms != null){
				return Rooms
					.Where(pair => pair.Value.Type == roomType)
					.Select(pair => pair.Key)
					.FirstOrDefault();
			} else {
				return presenter.RoomsSetupDataInfo
				  .Where(rsdi => rsdi.roomType == roomType)
				  .Select(rsdi => rsdi.name)
				  .FirstOrDefault();
			}
		}

		public void TryTransitTo(RoomType roomName)
		{
			presenter.TransitionToRoomRequest(Get(roomName).Name);
		}

		/// <summary>
		/// Acts only when the given type is the active room and activation is allowed. It clears
		/// the active room and then sends the static event before the instance event.
		/// </summary>
		public void DeactivateRoomRequest(RoomType roomName)
		{
			if (_activeRoom == null || roomName != _activeRoom.Type) return;
			if (!allowRoomsActivation) return;

			_activeRoom = null;
			StaticEvent<GalraLio.MyGym.Logic.Rooms.Events.RoomDeactivatedEvent.Delegate, RoomType>.Send(roomName);
			onRoomDeactivatedEvent?.Invoke(roomName);
		}

		public void ActivateRoom(RoomType type)
		{
			var targetRoom = Get(type);

			if (targetRoom == null) return;
			// Ignored when the room is already active, when activation is disallowed, or when its
			// ExpandLevel is zero or below.
			if (_activeRoom == targetRoom) return;
			if (!allowRoomsActivation) return;
			if (targetRoom.ExpandLevel <= 0) return;

			// The previous room is kept so that its deactivation events go out before the new
			// room's activation events. Nothing is sent for it when no room was active.
			var lastActiveRoom = _activeRoom;
			_activeRoom = targetRoom;

			if (lastActiveRoom != null)
			{
				StaticEvent<GalraLio.MyGym.Logic.Rooms.Events.RoomDeactivatedEvent.Delegate, RoomType>.Send(lastActiveRoom.Type);
				onRoomDeactivatedEvent?.Invoke(lastActiveRoom.Type);
			}

			// The static event carries the room name, while the instance event carries its type.
			StaticEvent<GalraLio.MyGym.Logic.Rooms.Events.RoomActivatedEvent.Delegate, string>.Send(targetRoom.Name);
			onRoomActivatedEvent?.Invoke(targetRoom.Type);
		}

		public void AllowRoomsActivation(bool allow)
		{
			allowRoomsActivation = allow;
		}

     	#endregion.

		/// <summary>
		/// Returns -1 for a name missing from Rooms. Otherwise the presenter counts that room's
		/// zones for the prefix.
		/// </summary>
		public int GetRoomZonesCount(string roomName, string zoneNamePrefix)
		{
			return Rooms.ContainsKey(roomName)
				? presenter.GetRoomZonesCount(roomName, zoneNamePrefix)
				: -1;
		}

		/// <summary>
		/// The base version offers no queue zone; subclasses may override it.
		/// </summary>
		public virtual bool GetPersonQueueCandidateZoneName(Person person, int queueIndex, out string queueZoneName, out bool run)
		{
			queueZoneName = null;
			run = false;
			return false;
		}

		public virtual int GetNumberOfPersonsInQueue(string roomName)
		{
			Room room;
			return Rooms.TryGetValue(roomName, out room) ? room.NumberOfPersonsInQueue : 0;
		}

        public virtual int GetRoomCurrentQueueMaxPlaces(string roomName, bool autoFillLimit = true)
		{
			Room room;
			return Rooms.TryGetValue(roomName, out room) ? GetRoomCurrentQueueMaxPlaces(room.SetupData, autoFillLimit) : 0;
		}

		public virtual int GetQueueIndex(Person person)
		{
			Room room;
			// Returns -1 when the person's roomName matches no room.
			return Rooms.TryGetValue(person.roomName, out room) ? room.GetQueueIndex(person) : -1;
		}

		#region Protected.
		/// <summary>
		/// Activate room by default or after loading.
		/// </summary>
		protected virtual void RoomsPostInit()
		{
			// Clearing first lets ActivateRoom fire again even when Club is already active, and no
			// deactivation event is sent for the old room.
			_activeRoom = null;
 			ActivateRoom(RoomType.Club);
		}

		/// <summary>
		/// SendEvent OnRoomsExpandAvailabilityUpdated.
		/// </summary>
		protected void SendOnRoomsExpandAvailabilityUpdatedEvent()
		{
			onRoomsExpandAvailabilityUpdatedEvent?.Invoke();
		}

		protected void SendOnRoomUnlockCompleteEvent(RoomType type)
		{
			OnRoomUnlockComplete?.Invoke(type);
		}

		/// <summary>
		/// Club queues are capped by the number of visitor quests and JuiceBar queues by the bar's
		/// maximum number of clients. Both are then capped by the zone count and, when
		/// autoFillLimit is set, by autoFillUpQueueLimit. Example: 5 queue zones, 4 quests and a
		/// limit of 3 give 3, or 4 without the limit. A zone count of 0 or -1 gives 0.
		/// </summary>
		protected int GetRoomCurrentQueueMaxPlaces(IRoomSetupDataInfo rsdi, bool autoFillLimit){
			switch (rsdi.roomType)
			{
				case RoomType.Club: {
					int count = GetRoomZonesCount(rsdi.name, queueZoneNamePrefix);
					return count <= 0 ? 0 : Math.Max(0, Math.Min(autoFillLimit ? rsdi.autoFillUpQueueLimit : int.MaxValue, Math.Min(count, LogicQuests.visitorQuests.Quests.Count)));
				}
				case RoomType.JuiceBar: {
					int count = GetRoomZonesCount(rsdi.name, queueZoneNamePrefix);
					return count <= 0 ? 0 : Math.Max(0, Math.Min(autoFillLimit ? rsdi.autoFillUpQueueLimit : int.MaxValue, Math.Min(count, LogicJuiceBar.GetMaxClientsCount())));
				}
			}
			// Room types other than Club and JuiceBar never have queue places.
			return 0;
		}

		#endregion
		#region Privates.

		/// <summary>
		/// Adds the injected room under its setup name before the first await, so the entry already
		/// exists when this call returns. Then it awaits Prepare and pushes the size, expand level
		/// and blocks to the presenter. First throws if the presenter has no setup entry of that
		/// type.
		/// </summary>
		private async void PrepareRooom(RoomType type, RoomData data){
			var rsdi = presenter.RoomsSetupDataInfo.First(info => info.roomType == type);
			var roomLogic = RoomFactory.CreateRoom(rsdi, data);
			Binder.injector.Inject(roomLogic);
			Rooms.Add(rsdi.name, roomLogic);

			// Saved BlockGrid rooms are reset to the full grid size; null data is left unchanged.
			if (data != null && rsdi.roomExpandMode == RoomExpandMode.BlockGrid && data.currentSize != rsdi.maxSizeInCells){
				data.currentSize = rsdi.maxSizeInCells;
			}
			await roomLogic.Prepare();
			presenter.SetSize(type.ToString(), roomLogic.ExpandLevel, roomLogic.CurrentSize, roomLogic.Blocks);
			SendOnRoomsExpandAvailabilityUpdatedEvent();
		}

		/// <summary>
		/// Prepares every setup type that is not yet present and makes the first setup entry's room
		/// active. That Rooms lookup depends on PrepareRooom adding its entry synchronously.
		/// </summary>
		protected virtual void BindRoomsData()
		{
			var rooms = presenter.RoomsSetupDataInfo.ToArray();
			var firstRoomLiId = rooms[0].name;
			foreach(var rsdi in rooms){
				// Skips room types that already have a prepared room, whatever their setup names.
				if (Rooms.Values.All(room => room.Type != rsdi.roomType)){
					PrepareRooom(rsdi.roomType, null);
				}

				if (firstRoomLiId == rsdi.name){
					_activeRoom = Rooms[rsdi.name];
				}
			}
		}

		public override void OnGameStarted(global::Logic.FacadesBase.GameStartedData startedData)
		{
		}

		public virtual void StartQueuesFilling(){}

		private void StartPasserbySpawn()
		{
			// Does nothing when the debug flag disables passersby or when no City room exists.
			if (DebugHacks.disablePasserbys) return;

			var passerbyRoomName = GetRoomNameOfType(RoomType.City);
			if (passerbyRoomName == null) return;
			Room passerbyRoom;
			if (Rooms.TryGetValue(passerbyRoomName, out passerbyRoom))
			{
				passerbyRoom.StartPasserbySpawn(passerbySpawnCheckRate, passerbySpawnWarmupCheckRate);
			}
		}

		#endregion

		#endregion

		#region Fields.

		protected static readonly int initialRoomDataCapacity = 8;
		/// <summary>
		/// Prefix of the zone names counted to size the queues.
		/// </summary>
		protected static readonly string queueZoneNamePrefix = "queue_";

		/// <summary>
		/// Gate checked by both ActivateRoom and DeactivateRoomRequest.
		/// </summary>
		protected bool allowRoomsActivation = true;
		protected Room _activeRoom;

		private ISkipSettings cachedUnlockOrExpandSkipSettings;

		#endregion	
		
		#region Serialization.

		bool IPersistent<RoomsSaveModel>.Deserialize(RoomsSaveModel save)
		{
			// Saved entries are keyed by room type, as produced by Serialize. This always reports
			// success.
			foreach (var saveData in save.Rooms)
			{
				PrepareRooom(saveData.Key, saveData.Value);
			}
			
			RoomCapacity = new RoomCapacity(this);
			Binder.injector.Inject(RoomCapacity);
			
			return true;
		}
		
		RoomsSaveModel IPersistent<RoomsSaveModel>.Serialize()
		{
			return new RoomsSaveModel
			{
				Rooms = Rooms.Values.ToDictionary(room => room.Type, room => room.Serialize())
			};
		}

		void IPersistent.InitDefaultData()
		{
		}

		void IPersistent.OnPreLoad()
		{
			// Rooms stays null until this runs, and GetRoomNameOfType checks for that.
			Rooms = new Dictionary<string, Room>();
		}

		async void IPersistent.OnLoaded(bool success)
		{
			// Adds the setup rooms that are missing from the save, then activates Club.
			BindRoomsData();
			RoomsPostInit();
		}

		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			// Lets each room catch up on the time passed since the save before Club is
			// reactivated.
			foreach(var room in Rooms.Values){
				room.OnPostLoad(timePassedSinceSave, loadTimeUTC);
			}

			RoomsPostInit();
			presenter.UpdateStyle();
		}

		async void IPersistent.OnLoadSkipped()
		{
			// With no save, every room is prepared with null data.
			BindRoomsData();
			RoomsPostInit();
			presenter.UpdateStyle();
		}
		
		#endregion
    }
}
