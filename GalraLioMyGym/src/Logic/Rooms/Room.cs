/*
 * Tracks one gym room's size, its expansion state and the persons queued for it. Unlocking pays
 * the cost of the current level's expand-table entry, then either raises ExpandLevel at once or
 * starts a timer that skips and post-load fast-forwarding advance. In BlockGrid rooms each
 * expansion pays for one block and then loads that RoomBlock asynchronously, with pendingBlocks
 * stopping repeat requests while it loads. Both paths raise OnExpandOrUnlockComplete. Queue
 * queries filter PersonManager's persons by this room's Name and order them by spawn time, and a
 * coroutine keeps spawning passersby. Serialize and the data constructor save and restore the
 * level, size, timer and blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rooms
{
    public class Room : ISkippable, ITimedProcess
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public ICoroutineProvider Coroutiner { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public ISkipStrategy SkipStrategy { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public IResourcesProvider ResourcesProvider { get; set; }

        /// <summary>
        /// Readable only inside the class, where it supplies the player level sent with the unlock
        /// analytics event; spending and level checks go through PlayerProfile.
        /// </summary>
        [Inject]
        public IPlayerProfileManager ProfileManager { private get; set; }

        /// <summary>
        /// Non-null only while a paid unlock with a nonzero duration is running. It is cleared when
        /// a skip completes the unlock, and its presence drives Skippable, SkipMode, SkipCost,
        /// EndTime and the time properties.
        /// </summary>
        TimerFloat expandUnlockTimer = null;

        /// <summary>
        /// When assigned, replaces RoomManager's shared unlock/expand skip settings for this room;
        /// null falls back to the shared ones.
        /// </summary>
        ISkipSettings customSkipSettings = null;

        public IRoomSetupDataInfo SetupData { get; }
        public string Name => Type.ToString();
        public RoomType Type => SetupData.roomType;

        public virtual int ExpandLevel { get; private set; }

        public virtual RoomCoordinates CurrentSize { get; private set; }
        public virtual ISkippable Skippable => expandUnlockTimer != null ? this : null;

        public RoomData Serialize() => new RoomData
        {
            currentSize = CurrentSize,
            expandLevel = ExpandLevel,
            expandUnlockTimer = expandUnlockTimer,
            blocks = Blocks.Select(block => block.Serialize()).ToList()
        };

        public virtual bool Exists => true;

        /// <summary>
        /// In BlockGrid mode the first level only unlocks the room, so each level above it adds one
        /// block of blockSize squared cells. Example: ExpandLevel 3 and blockSize 4 give (3 - 1) *
        /// 16 = 32 cells, and levels 0 and 1 give 0 through Math.Max.
        /// </summary>
        public virtual int SizeInCells
        {
            get
            {
                if (SetupData.roomExpandMode == RoomExpandMode.BlockGrid)
                    return Math.Max(0, ExpandLevel - 1) * SetupData.blockSize * SetupData.blockSize;
                else
                    return CurrentSize.GetSquare();
            }
        }

        /// <summary>
        /// Matches on Name, the string form of the room type, so every room of the same type shares
        /// one queue count.
        /// </summary>
        public int NumberOfPersonsInQueue =>
            PersonManager.persons.Values.Count(x => x.state == PersonState.InQueue && x.roomName == Name);

        /// <summary>
        /// Earliest spawnTime comes first; the result is null when nobody is queued for this room.
        /// </summary>
        public Person FirstPersonInQueue => PersonManager.persons.Values
            .Where(x => x.state == PersonState.InQueue && x.roomName == Name)
            .OrderBy(x => x.spawnTime)
            .FirstOrDefault();

        public event Action<Room> OnExpandOrUnlockComplete;

        public bool IsBlockUnlocked(RoomCoordinates coordinates)
        {
            // InvalidPosition is never reported as unlocked, even if a block happens to carry
            // those coordinates.
            return coordinates != RoomCoordinates.InvalidPosition && Blocks.Any(block => block.Coordinates == coordinates);
        }

        public List<RoomBlock> Blocks { get; } = new List<RoomBlock>();

        /// <summary>
        /// Coordinates whose RoomBlock is still loading in Unblock. TryExpandRequest refuses them
        /// so the same block cannot be paid for twice while it loads.
        /// </summary>
        readonly List<RoomCoordinates> pendingBlocks = new List<RoomCoordinates>();

        protected Room()
        {
        }

        /// <summary>
        /// Null data means a new room: the level comes from the expand table and the size from the
        /// setup data, and only this path calls OnDataInitialized. Saved data restores the timer,
        /// level, size and blocks, with each block given a FloorTilesCount-square floor.
        /// </summary>
        protected Room(IRoomSetupDataInfo rsdi, RoomData data)
        {
            SetupData = rsdi;

            if (data == null)
            {
                int initExpLevel = GetInitialExpandLevel(rsdi.name);

                RoomCoordinates initSizeInBlocks = rsdi.initialSizeInCells;

                CurrentSize = new RoomCoordinates(initSizeInBlocks.x, initSizeInBlocks.y);
                ExpandLevel = initExpLevel;
                OnDataInitialized();
            }
            else
            {
                expandUnlockTimer = data.expandUnlockTimer;
                ExpandLevel = data.expandLevel;

                CurrentSize = data.currentSize;

                if (data.blocks != null)
                    Blocks = data.blocks.Select(save => new RoomBlock(save, RoomCoordinates.One * rsdi.FloorTilesCount))
                        .ToList();
            }
        }

        protected virtual void OnDataInitialized()
        {
        }

        /// <summary>
        /// Returns the lowest expand level for this room whose cost is above zero, which is the
        /// first level the player must pay for. Example: entries at level 0 (cost 0), 1 (cost 500)
        /// and 2 (cost 900) give 1, and a room with no paid entry gets 0.
        /// </summary>
        private static int GetInitialExpandLevel(string roomName)
        {
            return DataTables.instance.expand
                .Where(expandEntry => expandEntry.Key.roomName == roomName && expandEntry.Value.cost > 0)
                .OrderBy(expandEntry => expandEntry.Key.expandLevel)
                .Select(expandEntry => expandEntry.Key.expandLevel)
                .FirstOrDefault();
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Moves a running unlock forward by the real seconds that passed while the game was
            // closed; with no pending unlock nothing changes.
            expandUnlockTimer?.FastForward((float) timePassedSinceSave.TotalSeconds);
        }

        /// <summary>
        /// Uses ExpandLevel at the moment of the call, so the tag changes once a skip raises the
        /// level.
        /// </summary>
        public string SkipContextTag => $"{Name}UnlockDuration{ExpandLevel}";
        public SkipMode SkipMode => ExpandUnlockTimer != null
            ? SkipStrategy.GetSkipMode(SkipSettings, TimeLeft)
            : default(SkipMode);

        public ISkipSettings SkipSettings
        {
            get { return customSkipSettings ?? RoomManager.UnlockOrExpandSkipSettings; }
            set { customSkipSettings = value; }
        }

        /// <summary>
        /// Current time plus the remaining seconds. With no pending unlock it is DateTime.MinValue.
        /// </summary>
        public DateTime EndTime => ExpandUnlockTimer != null
            ? DateTime.UtcNow + TimeSpan.FromSeconds(ExpandUnlockTimer.SecondsToFinish)
            : DateTime.MinValue;

        public float TotalTime => ExpandUnlockTimer?.SecondsTotal ?? 0;
        public float TimeLeft => ExpandUnlockTimer?.SecondsToFinish ?? 0;

        public ItemPrice SkipCost => ExpandUnlockTimer != null ? SkipStrategy.GetSkipCost(SkipSettings, TimeLeft) : null;

        /// <summary>
        /// Without a pending unlock this fails at once. The time left is read before the await so
        /// the reduction uses the value the skip was priced on.
        /// </summary>
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (expandUnlockTimer == null)
            {
                return SkipResult.Failed;
            }

            var currentSkipSettings = customSettings ?? SkipSettings;
            var currentSkipTimeLeft = TimeLeft;
            var tryResult = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);

            switch (tryResult)
            {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;

                case SkipResult.Skipped:
                    // Clearing the timer and raising the level completes the unlock immediately.
                    expandUnlockTimer = null;
                    ExpandLevel++;
                    break;

                case SkipResult.TimeReduced:
                    // Example: SkipRatio 0.5 with 600 seconds left moves the timer 300 seconds
                    // forward and keeps it running.
                    expandUnlockTimer.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    break;
            }

            // Raised for both Skipped and TimeReduced, so listeners also hear about partial
            // reductions.
            OnExpandOrUnlockComplete?.Invoke(this);

            return tryResult;
        }

        /// <summary>
        /// Example: level 2 with blockSize 4 gives 2 * 16 = 32 cells; rooms in other expand modes
        /// report 0.
        /// </summary>
        public virtual int GetSizeInCellsAtExpandLevel(int expandLevel)
        {
            if (SetupData.roomExpandMode == RoomExpandMode.BlockGrid)
                return expandLevel * SetupData.blockSize * SetupData.blockSize;
            else
                return 0;
        }

        /// <summary>
        /// Filters by the person's own roomName, not this room's Name, so it gives the position in
        /// that person's room queue. It returns -1 when the person is null or not queued. Example:
        /// queued spawn times 5, 2 and 9 make the person spawned at 9 index 2.
        /// </summary>
        public int GetQueueIndex(Person person)
        {
            if (person == null || person.state != PersonState.InQueue)
                return -1;

            var orderedPersonSequence = PersonManager.persons.Values
                .Where(x => x.state == PersonState.InQueue && x.roomName == person.roomName)
                .OrderBy(x => x.spawnTime).ToArray();

            return Array.IndexOf(orderedPersonSequence, person);
        }

        public virtual int GetNextExpandLevel()
        {
            return GetExpandUnlockLevel(ExpandLevel + 1);
        }

        /// <summary>
        /// The table entry keyed by level n describes the step to level n + 1, hence expandStage -
        /// 1. GetNextExpandLevel therefore reads the same entry as GetExpandCost, and -1 means
        /// there is no entry.
        /// </summary>
        public virtual int GetExpandUnlockLevel(int expandStage)
        {
            if (DataTables.instance.expand.TryGetValue(
                RoomExpandInfo.CreateKey(expandStage - 1, Name), out var expandInfo))
                return expandInfo.unlockLevel;
            return -1;
        }

        private TimerFloat ExpandUnlockTimer => expandUnlockTimer;

        /// <summary>
        /// Spawning starts only when both the fill-up limit and the spawn chance are positive.
        /// </summary>
        public void StartPasserbySpawn(float spawnCheckRate, float warmupSpawnCheckRate)
        {
            if (SetupData.autoFillUpRoomLimit > 0 &&
                SetupData.queueSpawnChancePerFreeSlotPerMinute > 0)
            {
                Coroutiner.StartCoroutine(PasserbySpawnJob(spawnCheckRate, warmupSpawnCheckRate));
            }
        }

        /// <summary>
        /// Returns null both when the table has no entry for the current level and when the
        /// player's level is below the entry's unlockLevel. Every caller treats null as a refusal.
        /// </summary>
        public virtual Cost GetExpandCost()
        {
            if (DataTables.instance.expand.TryGetValue(RoomExpandInfo.CreateKey(ExpandLevel, Name), out var expandInfo))
                return PlayerProfile.level >= expandInfo.unlockLevel ? expandInfo.CreateCost() : null;
            return null;
        }

        /// <summary>
        /// The index is decoded into block coordinates. Level 0 means the room is still locked and
        /// must go through TryUnlockRequest first.
        /// </summary>
        public virtual bool TryExpandRequest(int index)
        {
            if (ExpandLevel == 0)
            {
                Debug.LogError($"Cannot expand room {Name}, it's at zero expand level, must be unlocked first instead!");
                return false;
            }

            if (SetupData.roomExpandMode == RoomExpandMode.BlockGrid)
            {
                // get the proper coordinates
                RoomCoordinates coordinates = RoomCoordinates.FromInt(index);

                // check if expand level is already on the edge
                if (ExpandLevel >= SetupData.maxSizeInBlocks.GetSquare() + 1)
                {
                    Debug.LogError($"Cannot expand room {Name}, already reached maximum size.");
                    return false;
                }

                // do a lot of checks
                if (coordinates == RoomCoordinates.InvalidPosition || coordinates.x > SetupData.maxSizeInBlocks.x ||
                    coordinates.y > SetupData.maxSizeInBlocks.y)
                {
                    Debug.LogError($"Cannot expand room {Name}, requested expand block index is wrong.");
                    return false;
                }

                if (Blocks.Any(block => block.Coordinates == coordinates))
                {
                    Debug.LogError($"Cannot expand room {Name}, block is already unlocked!!! Probable data corruption.");
                    return false;
                }

                if (pendingBlocks.Any(pending => pending == coordinates))
                {
                    Debug.LogError($"Cannot expand room {Name}, block is already being unlocked.");
                    return false;
                }

                // attempt to spend
                var cost = GetExpandCost();

                if (cost == null)
                {
                    Debug.LogError($"Cannot expand room {Name}, it's already reached maximum size.");
                    return false;
                }

                if (!PlayerProfile.SpendMoney(cost.ToItemPrice(), new SpendingInfo("Expand", $"ExpandLevel {ExpandLevel}"), out _, true, false))
                    return false;

                // Unblock runs without being awaited, so true is returned after the payment while
                // Blocks and ExpandLevel change only once the block's resources have loaded.
                Unblock(coordinates);
                return true;
            }

            Debug.LogError($"Expand request is unsupported for expand mode {SetupData.roomExpandMode} (Room name: {Name}).");
            return false;
        }

        /// <summary>
        /// The coordinates are added to pendingBlocks before the first await, which blocks
        /// duplicate requests. The finally removes them whether loading succeeds or throws, and an
        /// exception is only logged, so the level stays unchanged.
        /// </summary>
        async Task Unblock(RoomCoordinates coordinates)
        {
            pendingBlocks.Add(coordinates);
            try
            {
                var newBlock = new RoomBlock(coordinates, RoomCoordinates.One * SetupData.FloorTilesCount);
                await newBlock.PrepareResources(ResourcesProvider);
                Blocks.Add(newBlock);
                // The level is raised only after the block is in Blocks, so SizeInCells and Blocks
                // stay in step for the event listeners.
                ExpandLevel++;

                OnExpandOrUnlockComplete?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                pendingBlocks.RemoveAll(pending => pending == coordinates);
            }
        }

        /// <summary>
        /// Requires an expand-table entry for the current level and no running unlock timer. It
        /// then pays the GetExpandCost price, which is null until the player reaches the entry's
        /// unlockLevel.
        /// </summary>
        public virtual bool TryUnlockRequest()
        {
            if (!DataTables.instance.expand.TryGetValue(RoomExpandInfo.CreateKey(ExpandLevel, Name),
                out var expandInfo))
            {
                Debug.LogError($"Cannot get expand info from Expand data table for expand level {ExpandLevel} for room {Name}, probably it's size already reached maximum.");
                return false;
            }

            if (expandUnlockTimer != null)
            {
                Debug.LogError($"Invalid room unlock request, unlock is already pending for room '{Name}'.");
                return false;
            }

            // get unlock cost
            var cost = GetExpandCost();
            if (cost == null)
            {
                Debug.LogError($"Invalid room unlock request, no unlock cost, probably room '{Name}' is already at max expand level.");
                return false;
            }

            // spend money
            if (!PlayerProfile.SpendMoney(cost.ToItemPrice(),
                new SpendingInfo(Name, $"Unlock {ExpandLevel}"), out _, true, false))
                return false; // can't spend - nu-uh!

            // if duration is zero - do instant unlock
            if (expandInfo.duration > TimeSpan.Zero)
            {
                // create unlock timer
                expandUnlockTimer = new TimerFloat((float) expandInfo.duration.TotalSeconds);

                Analytics.GameEvent($"Start Unlock {Name}", "Player Level", ProfileManager.level);
                Debug.Log(
                    $"Set unlock timer of {expandInfo.duration.TotalSeconds} for expand level {ExpandLevel} (Room name: {Name}).");
            }
            else
            {
                // With a zero or negative duration the unlock completes in the same call.
                ExpandLevel++;
                OnExpandOrUnlockComplete?.Invoke(this);
            }

            return true;
        }

        IEnumerator PasserbySpawnJob(float spawnCheckRate, float warmupSpawnCheckRate)
        {
            // A negative value marks that nothing has spawned yet, so the first pass spawns
            // whenever the room is below its limit.
            var lastSpawnTime = -1f;

            yield return null; // in case room is fully left of the scene by now

            while (true)
            {
                var numberOfPersonsSpawned = PersonManager.persons.Values.Count(x =>
                    x is PersonPasserby && x.roomName == Name);

                // Below the queue limit a passerby spawns on every check. Above it the chance
                // grows with the seconds since the last spawn times the per-second rate times the
                // free slots. Example: 0.6 per minute, a room limit of 10, 4 present and 20
                // seconds elapsed give 20 * 0.01 * 6 = 1.2, which always spawns.
                if (numberOfPersonsSpawned < SetupData.autoFillUpRoomLimit &&
                    (lastSpawnTime < 0f || numberOfPersonsSpawned < SetupData.autoFillUpQueueLimit ||
                    UnityEngine.Random.value < (Time.time - lastSpawnTime) * (SetupData.queueSpawnChancePerFreeSlotPerMinute / 60) *
                    (SetupData.autoFillUpRoomLimit - numberOfPersonsSpawned)))
                {
                    lastSpawnTime = Time.time;
                    PersonManager.CreatePasserby(Type, Person.EntranceMode.ImmediateEntrance, null);
                    numberOfPersonsSpawned++;
                }

                // The interval uses the count after this pass's spawn: the faster warmup rate
                // applies until the queue limit is reached.
                yield return new WaitForSeconds(numberOfPersonsSpawned < SetupData.autoFillUpQueueLimit
                    ? warmupSpawnCheckRate
                    : spawnCheckRate);
            }
        }

        /// <summary>
        /// Loads each saved block's resources one after another. It must finish before the blocks
        /// are shown.
        /// </summary>
        public async Task Prepare()
        {
            foreach (var block in Blocks)
            {
                await block.PrepareResources(ResourcesProvider);
            }
        }

        /// <summary>
        /// The base room only logs an error. The method is virtual so a room type can replace it,
        /// using PaintFloors as the protected helper.
        /// </summary>
        public virtual void CommitFloorChanges(List<FloorPaintStep> changes)
        {
            Debug.LogError($"Room {Type} does not support floor painting");
        }

        protected void PaintFloors(List<FloorPaintStep> changes)
        {
            // Steps are applied in list order, so a later step on the same tile overwrites an
            // earlier one.
            foreach (var change in changes)
            {
                var coords = change.Coordinates;
                // Paint coordinates are in tiles. The view turns them into a block index, and
                // steps that land outside any block are skipped.
                var block = Blocks.FirstOrDefault(roomBlock => roomBlock.Coordinates == RoomManager.GetView(Type).GetBlockIndex(coords));
                if (block != null)
                {
                    // The modulo turns room tile coordinates into a position inside the block,
                    // which is FloorTilesCount tiles wide.
                    var floorCoordinates = new RoomCoordinates(coords.x % SetupData.FloorTilesCount, coords.y % SetupData.FloorTilesCount);
                    // Example: with 8 floor tiles per block, room tile (19, 5) paints local tile
                    // (3, 5) of the block that the view maps it to.
                    block.PaintFloor(floorCoordinates, change.To.Id);
                }
            }
        }

        /// <summary>
        /// Like CommitFloorChanges, the base room only logs that wall painting is unsupported.
        /// </summary>
        public virtual void CommitWallChanges(List<WallPaintStep> changes)
        {
            Debug.LogError($"Room {Type} does not support wall painting");
        }

        public virtual bool NeedsPersonAutoFillUp() => false;

        public virtual bool NeedsPerson() => false;
        public virtual void Spawn(Person.EntranceMode mode)
        {
        }
    }
}
