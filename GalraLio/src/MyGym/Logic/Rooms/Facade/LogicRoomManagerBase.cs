/*
 * Keeps the game's named rooms: which one is active, how large each is, and their saved state, and
 * passes that state to a presenter. Setup info given to RegisterRooms is matched against saved
 * RoomData in BindRoomsData during the IPersistent load callbacks. That step creates missing
 * entries and builds block grids, and RoomsPostInit then activates the first registered room.
 * Activation and deactivation each raise a static event and an instance event. Queue and passerby
 * counts come from filtering the person manager's persons by state and room name, and a coroutine
 * started after game start spawns passersby into the City-type room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.MasterData;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.EditMode;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Events;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.NotUsed;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.MyRoom;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Events;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.Presentation.Fsm;
using GalraLio.MyGym.Presentation.Rooms.MyRoom;
using GalraLio.MyGym.Presentation.Worlds.Room;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    /// <summary>
    /// Abstract base whose room state all lives in persistentData. Deserialize replaces that object
    /// as a whole, so roomCapacity, which is built from it, is rebuilt there too. Many expand,
    /// unlock and purchase members return neutral defaults here and are virtual.
    /// </summary>
    public abstract class LogicRoomManagerBase : LogicComponent<IPresentationClub, ILogicRoomManager>, ILogicRoomManager
    {
        /// <summary>
        /// Starting capacity of the roomsData dictionary that Reinit creates.
        /// </summary>
        protected static readonly int initialRoomDataCapacity = 8;

        /// <summary>
        /// Prefix passed to GetRoomZonesCount to count the queue zones of Club and JuiceBar rooms.
        /// </summary>
        protected static readonly string queueZoneNamePrefix = "queue_";

        public event RoomDeactivatedEvent onRoomDeactivatedEvent;

        public event RoomActivatedEvent onRoomActivatedEvent;

        public event RoomsExpandAvailabilityUpdatedEvent onRoomsExpandAvailabilityUpdatedEvent;

        public event RoomUnlockCompleteEvent onRoomUnlockCompleteEvent;

        public Serialization.Priority LoadPriority => Serialization.Priority.Simple;

        /// <summary>
        /// Raised by SendOnRoomUnlockCompleteEvent just before onRoomUnlockCompleteEvent, with the
        /// same room name.
        /// </summary>
        public event OnRoomUnlockComplete onRoomUnlockComplete;

        /// <summary>
        /// Returns an empty string rather than null when no room is active.
        /// </summary>
        public string activeRoomName
        {
            get
            {
                if (_activeRoom != null)
                {
                    return _activeRoom.Value.Key;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// When false, ActivateRoomRequest and DeactivateRoomRequest refuse changes, but asking to
        /// activate the room that is already active still returns true.
        /// </summary>
        protected bool allowRoomsActivation = true;

        /// <summary>
        /// Keyed by each setup's name and null until RegisterRooms runs, so RegisterRooms must come
        /// before any member that reads it.
        /// </summary>
        protected Dictionary<string, IRoomSetupDataInfo> roomsSetupDataInfo;

        /// <summary>
        /// Name of the first registered setup. BindRoomsData and RoomsPostInit make this room
        /// active.
        /// </summary>
        protected string initialActiveRoomName;

        /// <summary>
        /// Seconds between passerby spawn checks once the passerby count has reached
        /// autoFillUpQueueLimit.
        /// </summary>
        [SerializeField]
        protected float passerbySpawnCheckRate = 5f;

        /// <summary>
        /// Shorter wait between spawn checks, used while the passerby count is below
        /// autoFillUpQueueLimit.
        /// </summary>
        [SerializeField]
        protected float passerbySpawnWarmupCheckRate = 0.5f;

        /// <summary>
        /// Name and data of the active room; null means no room is active.
        /// </summary>
        protected KeyValuePair<string, RoomData>? _activeRoom;

        protected RoomsPersistentData persistentData = new RoomsPersistentData();

        IShopPurchaseProtocol<InteriorShopItem> IRoomManager.purchaseProtocol => this;

        public virtual bool isEditMode => false;

        public RoomCapacity roomCapacity { get; private set; }

        public virtual InteriorShopItem itemToBuy => null;

        string IPersistent.propertyName => "Rooms";

        Type IPersistent.propertyType => typeof(RoomsPersistentData);

        /// <summary>
        /// Builds the capacity helper, subscribes to onGameStarted (OnGameStarted removes itself
        /// again) and starts with an empty room dictionary.
        /// </summary>
        protected override void PreStart()
        {
            base.PreStart();
            roomCapacity = new RoomCapacity(gameCore, persistentData);
            gameCore.onGameStarted += OnGameStarted;
            Reinit();
        }

        /// <summary>
        /// Returns the name of the first setup whose roomType matches, or null if none does. If
        /// several match, the first in dictionary enumeration order wins.
        /// </summary>
        public string GetRoomNameOfType(RoomType roomType)
        {
            return roomsSetupDataInfo.Where((KeyValuePair<string, IRoomSetupDataInfo> rsd) => rsd.Value.roomType == roomType).Select((KeyValuePair<string, IRoomSetupDataInfo> rsd) => rsd.Key).FirstOrDefault();
        }

        public virtual void FinishEditMode()
        {
        }

        public int GetPlayerFitPointsCount()
        {
            return playerProfile.GetFitPointsCount();
        }

        /// <summary>
        /// Duplicate setup names make Dictionary.Add throw, and an empty list throws when index 0
        /// is read.
        /// </summary>
        public void RegisterRooms(IList<IRoomSetupDataInfo> roomsSetupDataInfoList)
        {
            roomsSetupDataInfo = new Dictionary<string, IRoomSetupDataInfo>(roomsSetupDataInfoList.Count);
            foreach (IRoomSetupDataInfo setupInfo in roomsSetupDataInfoList)
            {
                roomsSetupDataInfo.Add(setupInfo.name, setupInfo);
            }
            initialActiveRoomName = roomsSetupDataInfoList[0].name;
        }

        /// <summary>
        /// Rooms with no saved data are rejected here, before the presenter is asked.
        /// </summary>
        public bool TransitionToRoomRequest(string roomName)
        {
            if (!persistentData.roomsData.ContainsKey(roomName))
            {
                return false;
            }
            return Presenter.TransitionToRoomRequest(roomName);
        }

        /// <summary>
        /// Only the active room can be deactivated. _activeRoom is cleared before the events fire,
        /// so handlers already see no active room.
        /// </summary>
        public bool DeactivateRoomRequest(string roomName)
        {
            if (!_activeRoom.HasValue || roomName != _activeRoom.Value.Key)
            {
                return false;
            }
            if (!allowRoomsActivation)
            {
                return false;
            }
            _activeRoom = null;
            StaticEvent<Events.RoomDeactivatedEvent.Delegate, string>.Send(roomName);
            this.onRoomDeactivatedEvent?.Invoke(roomName);
            return true;
        }

        /// <summary>
        /// A room needs saved data with expandLevel above 0. When switching from room A to room B,
        /// _activeRoom already holds B when "deactivated A" is sent, and "activated B" follows.
        /// </summary>
        public bool ActivateRoomRequest(string roomName)
        {
            if (_activeRoom.HasValue && roomName == _activeRoom.Value.Key)
            {
                return true;
            }
            if (!allowRoomsActivation)
            {
                return false;
            }
            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData) && roomData.expandLevel > 0)
            {
                string previousRoomName = _activeRoom?.Key;
                _activeRoom = new KeyValuePair<string, RoomData>(roomName, roomData);
                if (previousRoomName != null)
                {
                    StaticEvent<Events.RoomDeactivatedEvent.Delegate, string>.Send(previousRoomName);
                    this.onRoomDeactivatedEvent?.Invoke(previousRoomName);
                }
                StaticEvent<Events.RoomActivatedEvent.Delegate, string>.Send(roomName);
                this.onRoomActivatedEvent?.Invoke(roomName);
                return true;
            }
            return false;
        }

        public void AllowRoomsActivation(bool allow)
        {
            allowRoomsActivation = allow;
        }

        /// <summary>
        /// For BlockGrid rooms the area comes from the unlocked block count, expandLevel − 1, which
        /// matches BindRoomsData setting expandLevel to unlocked blocks + 1. Example: expandLevel 5
        /// and blockSize 3 give 4 × 9 = 36. Other rooms use width × height, so 6×4 gives 24.
        /// Unknown rooms give 0.
        /// </summary>
        public int GetRoomSizeInCells(string roomName)
        {
            if (roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi) && persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                if (rsdi.roomExpandMode == RoomExpandMode.BlockGrid)
                {
                    return Math.Max(0, roomData.expandLevel - 1) * rsdi.blockSize * rsdi.blockSize;
                }
                return roomData.currentSize.x * roomData.currentSize.y;
            }
            return 0;
        }

        /// <summary>
        /// Only BlockGrid rooms give a result here: atExpandLevel itself is multiplied by blockSize
        /// squared, so level 4 with blockSize 3 gives 36. Every other case gives 0.
        /// </summary>
        public int GetRoomSizeInCells(string roomName, int atExpandLevel)
        {
            if (roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi) && persistentData.roomsData.TryGetValue(roomName, out RoomData roomData) && rsdi.roomExpandMode == RoomExpandMode.BlockGrid)
            {
                return atExpandLevel * rsdi.blockSize * rsdi.blockSize;
            }
            return 0;
        }

        /// <summary>
        /// Needs both setup info and saved data for the name, and returns zero coordinates
        /// otherwise.
        /// </summary>
        public RoomCoordinates GetRoomDimensionsInCells(string roomName)
        {
            if (roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi) && persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                return roomData.currentSize;
            }
            return RoomCoordinates.zero;
        }

        /// <summary>
        /// Returns null for names that were never registered.
        /// </summary>
        public IRoomSetupDataInfo GetRoomSetupData(string roomName)
        {
            IRoomSetupDataInfo rsdi = null;
            roomsSetupDataInfo.TryGetValue(roomName, out rsdi);
            return rsdi;
        }

        public virtual int GetExpandStep(string roomName)
        {
            return 0;
        }

        public virtual bool CanExpandX(string roomName)
        {
            return false;
        }

        public virtual bool CanExpandY(string roomName)
        {
            return false;
        }

        /// <summary>
        /// Returns -1 for a room with no saved data, so that case stays apart from level 0.
        /// </summary>
        public virtual int GetRoomExpandStage(string roomName)
        {
            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                return roomData.expandLevel;
            }
            return -1;
        }

        public virtual Cost GetExpandCost(string roomName, int expandStage)
        {
            return null;
        }

        public virtual Cost GetExpandCost(string roomName)
        {
            return null;
        }

        public virtual TimerFloat GetUnlockTimer(string roomName)
        {
            return null;
        }

        public virtual int GetNextExpandUnlockLevel(string roomName)
        {
            return -1;
        }

        public virtual int GetExpandUnlockLevel(string roomName, int expandStage)
        {
            return -1;
        }

        public virtual bool TryExpandRequest(string roomName, int blockIndex)
        {
            return false;
        }

        public virtual bool TryUnlockRequest(string roomName)
        {
            return false;
        }

        public virtual bool CompleteUnlockRequest(string roomName)
        {
            return false;
        }

        /// <summary>
        /// Compares against the lowest table expand level that has a positive cost. Rooms lacking
        /// data or setup count as being at their initial size.
        /// </summary>
        public virtual bool IsRoomAtInitialSize(string roomName)
        {
            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData) && roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi))
            {
                return roomData.expandLevel <= GetInitialExpandLevel(roomName);
            }
            return true;
        }

        /// <summary>
        /// Returns -1 when the room has no saved data; otherwise the presenter counts zones whose
        /// names start with the prefix.
        /// </summary>
        public int GetRoomZonesCount(string roomName, string zoneNamePrefix)
        {
            if (persistentData.roomsData.ContainsKey(roomName))
            {
                return Presenter.GetRoomZonesCount(roomName, zoneNamePrefix);
            }
            return -1;
        }

        /// <summary>
        /// Only the upper bounds are checked here against currentSize; the lower bound is left to
        /// coordinates.isValid. Example: in a 6×4 room, (5,3) is inside and (6,0) is not.
        /// </summary>
        public bool IsRoomCoordinatesApproximatelyWithinRoom(string roomName, RoomCoordinates coordinates)
        {
            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                if (coordinates.isValid && coordinates.x < roomData.currentSize.x)
                {
                    return coordinates.y < roomData.currentSize.y;
                }
                return false;
            }
            return false;
        }

        public virtual bool GetPersonQueueCandidateZoneName(Person person, int queueIndex, out string queueZoneName, out bool run)
        {
            queueZoneName = null;
            run = false;
            return false;
        }

        /// <summary>
        /// Returns 0 for rooms lacking saved data or setup info.
        /// </summary>
        public virtual int GetNumberOfPersonsInQueue(string roomName)
        {
            if (persistentData.roomsData.ContainsKey(roomName) && roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi))
            {
                return GetNumberOfPersonsInQueue(rsdi);
            }
            return 0;
        }

        /// <summary>
        /// Passing autoFillLimit false removes the setup's autoFillUpQueueLimit from the minimum.
        /// </summary>
        public virtual int GetRoomCurrentQueueMaxPlaces(string roomName, bool autoFillLimit = true)
        {
            if (persistentData.roomsData.ContainsKey(roomName) && roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi))
            {
                return GetRoomCurrentQueueMaxPlaces(rsdi, autoFillLimit);
            }
            return 0;
        }

        /// <summary>
        /// Gives the person's place among InQueue persons of the same room ordered by spawnTime,
        /// with 0 for the earliest. It returns -1 for null or for persons not in the InQueue state.
        /// OrderBy is stable, so equal spawn times keep enumeration order.
        /// </summary>
        public virtual int GetQueueIndex(Person person)
        {
            if (person != null && person.state == PersonState.InQueue)
            {
                Person[] orderedPersonsInQueue = gameCore.personManager.persons.Values.Where((Person x) => x.state == PersonState.InQueue && x.roomName == person.roomName).OrderBy((Person x) => x.spawnTime)
                    .ToArray();
                return Array.IndexOf(orderedPersonsInQueue, person);
            }
            return -1;
        }

        public virtual bool InitPreview(InteriorShopItem item, Action<bool> OnFinishedPreview)
        {
            return false;
        }

        public virtual bool ConfirmPurchase()
        {
            return false;
        }

        public virtual void CancelPurchase()
        {
        }

        public virtual void RestoreOwnedItem(InteriorShopItem item)
        {
        }

        public virtual void BuyIAP(string iapProductId)
        {
        }

        /// <summary>
        /// Replaces the dictionary and drops any rooms already held. It is called from PreStart,
        /// from OnPreLoad and after a failed load.
        /// </summary>
        protected virtual void Reinit()
        {
            persistentData.roomsData = new Dictionary<string, RoomData>(initialRoomDataCapacity);
        }

        /// <summary>
        /// BindRoomsData may already have set _activeRoom to the initial room without sending
        /// events. Clearing it first stops ActivateRoomRequest from returning early, so the
        /// activation events do fire. The activation is still subject to allowRoomsActivation and
        /// expandLevel &gt; 0.
        /// </summary>
        protected virtual void RoomsPostInit()
        {
            _activeRoom = null;
            ActivateRoomRequest(initialActiveRoomName);
        }

        protected void SendOnRoomsExpandAvailabilityUpdatedEvent()
        {
            this.onRoomsExpandAvailabilityUpdatedEvent?.Invoke();
        }

        protected void SendOnRoomUnlockCompleteEvent(string roomName)
        {
            this.onRoomUnlockComplete?.Invoke(roomName);
            this.onRoomUnlockCompleteEvent?.Invoke(roomName);
        }

        /// <summary>
        /// Counts persons in the InQueue state whose roomName equals the setup's name.
        /// </summary>
        protected int GetNumberOfPersonsInQueue(IRoomSetupDataInfo rsdi)
        {
            return gameCore.personManager.persons.Values.Where((Person x) => x.state == PersonState.InQueue && x.roomName == rsdi.name).Count();
        }

        /// <summary>
        /// Returns the InQueue person with the earliest spawnTime, or null when the queue is empty.
        /// </summary>
        protected Person GetFirstPersonInQueue(IRoomSetupDataInfo rsdi)
        {
            return gameCore.personManager.persons.Values.Where((Person x) => x.state == PersonState.InQueue && x.roomName == rsdi.name).OrderBy((Person x) => x.spawnTime).FirstOrDefault();
        }

        /// <summary>
        /// Club and JuiceBar queues are limited by the smallest of three values: queue zone count,
        /// a type-specific capacity (visitor quest count or juice bar max clients), and optionally
        /// autoFillUpQueueLimit. The result is clamped at 0. Example: 5 zones, 3 quests and limit 4
        /// give 3. Other room types, or rooms with no queue zones, give 0.
        /// </summary>
        protected int GetRoomCurrentQueueMaxPlaces(IRoomSetupDataInfo rsdi, bool autoFillLimit)
        {
            switch (rsdi.roomType)
            {
                case RoomType.Club:
                    {
                        int queueZonesCount = GetRoomZonesCount(rsdi.name, queueZoneNamePrefix);
                        if (queueZonesCount > 0)
                        {
                            return Math.Max(0, Math.Min(autoFillLimit ? rsdi.autoFillUpQueueLimit : int.MaxValue, Math.Min(queueZonesCount, gameCore.quests.visitorQuests.quests.Count)));
                        }
                        break;
                    }
                case RoomType.JuiceBar:
                    {
                        int queueZonesCount = GetRoomZonesCount(rsdi.name, queueZoneNamePrefix);
                        if (queueZonesCount > 0)
                        {
                            return Math.Max(0, Math.Min(autoFillLimit ? rsdi.autoFillUpQueueLimit : int.MaxValue, Math.Min(queueZonesCount, gameCore.juiceBar.GetMaxClientsCount())));
                        }
                        break;
                    }
            }
            return 0;
        }

        /// <summary>
        /// Coins come from the cost field. Each of the four expand resources is added only when its
        /// amount is positive, so zero amounts leave no entry.
        /// </summary>
        protected static Cost CreateCost(RoomExpandInfo roomExpandInfo)
        {
            Cost cost = new Cost(Cost.CostType.ResourcesAndCoins, roomExpandInfo.cost);
            if (roomExpandInfo.resource1 > 0)
            {
                cost.resources.Add(ResourceType.Expand_01, roomExpandInfo.resource1);
            }
            if (roomExpandInfo.resource2 > 0)
            {
                cost.resources.Add(ResourceType.Expand_02, roomExpandInfo.resource2);
            }
            if (roomExpandInfo.resource3 > 0)
            {
                cost.resources.Add(ResourceType.Expand_03, roomExpandInfo.resource3);
            }
            if (roomExpandInfo.resource4 > 0)
            {
                cost.resources.Add(ResourceType.Expand_04, roomExpandInfo.resource4);
            }
            return cost;
        }

        /// <summary>
        /// Lowest expand level in the table with a positive cost for this room. FirstOrDefault
        /// gives 0 when there is no such entry.
        /// </summary>
        private int GetInitialExpandLevel(string roomName)
        {
            return (from expandEntry in DataTables.instance.expand
                    where expandEntry.Key.roomName == roomName && expandEntry.Value.cost > 0
                    orderby expandEntry.Key.expandLevel
                    select expandEntry.Key.expandLevel).FirstOrDefault();
        }

        /// <summary>
        /// Matches saved rooms to registered setups. Saved rooms without a setup only get a warning
        /// and stay in the data. Setups without saved data get fresh entries, and BlockGrid rooms
        /// get block arrays of the right length. After that, size, wall and floor are pushed to the
        /// presenter for each room that has a setup.
        /// </summary>
        private void BindRoomsData()
        {
            if (roomsSetupDataInfo.Count > 0)
            {
                foreach (KeyValuePair<string, RoomData> rooms in persistentData.roomsData)
                {
                    if (!roomsSetupDataInfo.TryGetValue(rooms.Key, out IRoomSetupDataInfo _))
                    {
                        Debug.LogWarningFormat("LogicClub.BindRoomsData: There's a room with name '{0}' in savegame, but we don't have such room in a world. Ignoring it.", rooms.Key);
                    }
                }
                foreach (KeyValuePair<string, IRoomSetupDataInfo> setupInfo in roomsSetupDataInfo)
                {
                    // Rooms that are new to the save start at the initial expand level from the
                    // table.
                    if (!persistentData.roomsData.TryGetValue(setupInfo.Key, out RoomData roomData))
                    {
                        roomData = new RoomData(setupInfo.Value, GetInitialExpandLevel(setupInfo.Key));
                        persistentData.roomsData.Add(setupInfo.Key, roomData);
                    }
                    // A BlockGrid room without blocks gets a grid derived from its saved
                    // rectangular size.
                    if (setupInfo.Value.roomExpandMode == RoomExpandMode.BlockGrid && roomData.blocks == null)
                    {
                        roomData.blocks = new RoomData.RoomBlock[setupInfo.Value.maxSizeInBlocks.GetSquare()];
                        for (int k = 0; k < roomData.blocks.Length; k++)
                        {
                            roomData.blocks[k] = new RoomData.RoomBlock();
                        }
                        // Side length in cells needed to hold the saved size. Example: a
                        // saved size of 7x5 gives max(7,5) = 7 cells.
                        int sideInCells = Mathf.Max(roomData.currentSize.x, roomData.currentSize.y);
                        // Ceiling division of that side by blockSize gives the side in blocks,
                        // then it is squared into a block count. Example: 7 cells with blockSize 3
                        // gives 2 + 1 = 3 blocks per side, so 9 blocks.
                        int blockCount = sideInCells / setupInfo.Value.blockSize + ((sideInCells % setupInfo.Value.blockSize > 0) ? 1 : 0);
                        blockCount *= blockCount;
                        // At least initialLevel − 1 blocks are unlocked. Example: initial level 5
                        // and a computed 9 blocks unlock 9, and expandLevel becomes 10.
                        int unlockedBlockCount = Math.Max(GetInitialExpandLevel(setupInfo.Key) - 1, blockCount);
                        for (int l = 0; l < unlockedBlockCount; l++)
                        {
                            roomData.blocks[l] = new RoomData.RoomBlock();
                            roomData.blocks[l].unlocked = true;
                        }
                        roomData.expandLevel = unlockedBlockCount + 1;
                        // currentSize for BlockGrid rooms holds the full maximum, so
                        // GetRoomSizeInCells works out the area from expandLevel instead.
                        roomData.currentSize = setupInfo.Value.maxSizeInCells;
                    }
                    // When the setup's block maximum is larger than the saved array, the array is
                    // grown. Existing blocks keep their flags and the new slots get fresh
                    // RoomBlock instances.
                    if (setupInfo.Value.roomExpandMode == RoomExpandMode.BlockGrid && roomData.blocks.Length < setupInfo.Value.maxSizeInBlocks.GetSquare())
                    {
                        Array.Resize(ref roomData.blocks, setupInfo.Value.maxSizeInBlocks.GetSquare());
                        for (int m = 0; m < roomData.blocks.Length; m++)
                        {
                            if (roomData.blocks[m] == null)
                            {
                                roomData.blocks[m] = new RoomData.RoomBlock();
                            }
                        }
                    }
                    if (setupInfo.Value.roomExpandMode == RoomExpandMode.BlockGrid && roomData.currentSize != setupInfo.Value.maxSizeInCells)
                    {
                        roomData.currentSize = setupInfo.Value.maxSizeInCells;
                    }
                }
                // Sets the active room directly, with no events; RoomsPostInit sends them later.
                if (roomsSetupDataInfo.Count > 0 && persistentData.roomsData.TryGetValue(initialActiveRoomName, out RoomData activeRoomData))
                {
                    _activeRoom = new KeyValuePair<string, RoomData>(initialActiveRoomName, activeRoomData);
                }
            }
            foreach (KeyValuePair<string, RoomData> room in persistentData.roomsData)
            {
                if (roomsSetupDataInfo.ContainsKey(room.Key))
                {
                    // Unlocked flags in block array order, or null for rooms without blocks.
                    bool[] unlockedBlockFlags = (room.Value.blocks != null) ? room.Value.blocks.Select((RoomData.RoomBlock x) => x.unlocked).ToArray() : null;
                    Presenter.SetSize(room.Key, room.Value.expandLevel, room.Value.currentSize, unlockedBlockFlags, rescan: false);
                    Presenter.SetWall(room.Key, room.Value.wallId);
                    Presenter.SetFloor(room.Key, room.Value.floorId);
                }
            }
        }

        /// <summary>
        /// On a fresh install, spawning waits for onSaveGameCreated. Both handlers unsubscribe
        /// themselves, so each subscription starts spawning only once.
        /// </summary>
        private void OnGameStarted(bool isFreshInstall)
        {
            gameCore.onGameStarted -= OnGameStarted;
            if (isFreshInstall)
            {
                gameCore.onSaveGameCreated += OnSaveGameCreated;
            }
            else
            {
                StartPasserbySpawn();
            }
        }

        private void OnSaveGameCreated()
        {
            gameCore.onSaveGameCreated -= OnSaveGameCreated;
            StartPasserbySpawn();
        }

        /// <summary>
        /// Spawning needs a City-type room with setup info and saved data, a positive room limit
        /// and a positive spawn chance.
        /// </summary>
        private void StartPasserbySpawn()
        {
            if (DebugHacks.disablePasserbys)
            {
                return;
            }
            string roomNameOfType = GetRoomNameOfType(RoomType.City);
            if (roomNameOfType != null && roomsSetupDataInfo.TryGetValue(roomNameOfType, out IRoomSetupDataInfo roomSetupDataInfo) && persistentData.roomsData.TryGetValue(roomNameOfType, out RoomData _) && roomSetupDataInfo.autoFillUpRoomLimit > 0 && roomSetupDataInfo.queueSpawnChancePerFreeSlotPerMinute > 0f)
            {
                Coroutiner.StartCoroutine(PasserbySpawnJob(roomSetupDataInfo));
            }
        }

        /// <summary>
        /// Yields one frame, then loops with no exit for as long as the coroutine runs. It spawns
        /// on the first pass and whenever the count is below the queue limit. Above that, the
        /// chance grows with time since the last spawn and with free slots: 6 per minute, 4 free
        /// slots and 2.5 s elapsed give 2.5 × 0.1 × 4 = 1.0.
        /// </summary>
        private IEnumerator PasserbySpawnJob(IRoomSetupDataInfo rsdi)
        {
            float lastSpawnTime = -1f;
            yield return null;
            while (true)
            {
                int numberOfPersonsSpawned = gameCore.personManager.persons.Values.Where((Person x) => x is PersonPasserby && x.roomName == rsdi.name).Count();
                if (numberOfPersonsSpawned < rsdi.autoFillUpRoomLimit && (lastSpawnTime < 0f || numberOfPersonsSpawned < rsdi.autoFillUpQueueLimit || UnityEngine.Random.value < (Time.time - lastSpawnTime) * (rsdi.queueSpawnChancePerFreeSlotPerMinute / 60f) * (float)(rsdi.autoFillUpRoomLimit - numberOfPersonsSpawned)))
                {
                    lastSpawnTime = Time.time;
                    gameCore.personManager.CreatePasserby(rsdi.name, Person.EntranceMode.ImmediateEntrance);
                    numberOfPersonsSpawned++;
                }
                yield return new WaitForSeconds((numberOfPersonsSpawned < rsdi.autoFillUpQueueLimit) ? passerbySpawnWarmupCheckRate : passerbySpawnCheckRate);
            }
        }

        /// <summary>
        /// Other object types are rejected. roomCapacity is rebuilt because it was built from the
        /// replaced persistentData.
        /// </summary>
        bool IPersistent.Deserialize(object obj)
        {
            if (obj is RoomsPersistentData)
            {
                persistentData = (RoomsPersistentData)obj;
                roomCapacity = new RoomCapacity(gameCore, persistentData);
                return true;
            }
            return false;
        }

        object IPersistent.Serialize()
        {
            return persistentData;
        }

        void IPersistent.InitDefaultData()
        {
        }

        void IPersistent.OnPreLoad()
        {
            Reinit();
        }

        /// <summary>
        /// After a failed load, any partly loaded room data is thrown away and the rooms are bound
        /// from fresh defaults.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (success)
            {
                BindRoomsData();
            }
            else
            {
                Reinit();
                BindRoomsData();
            }
        }

        /// <summary>
        /// Each pending unlock timer is moved forward by the offline seconds before the initial
        /// room is activated.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (KeyValuePair<string, RoomData> rooms in persistentData.roomsData)
            {
                if (rooms.Value.expandUnlockTimer != null)
                {
                    rooms.Value.expandUnlockTimer.FastForward((float)timePassedSinceSave.TotalSeconds);
                }
            }
            RoomsPostInit();
            Presenter.UpdateStyle();
        }

        /// <summary>
        /// When loading is skipped, the empty data from PreStart's Reinit is bound, so every
        /// registered room gets a fresh entry.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            BindRoomsData();
            RoomsPostInit();
            Presenter.UpdateStyle();
        }
    }
}
