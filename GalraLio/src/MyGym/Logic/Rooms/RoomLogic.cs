/*
 * Holds the runtime rules for one room: it reads the static setup and an expand table keyed by
 * level and room name, and writes every change into the RoomData it was given. Unlocking and
 * expanding charge the player profile first, then change size, blocks or level, then raise
 * OnExpandOrUnlockComplete. An unlock with a duration leaves a TimerFloat in the data, which the
 * load-time fast-forward and the SkipStrategy-driven skip then work on; a full skip finishes the
 * level. Queue queries and the passerby spawn loop filter the person manager's shared persons
 * table by room name.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Events;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using Debug = GalraLio.MyGym.Logic.Debug;

namespace GalraLio.MyGym.Logic.Rooms {
    public class RoomLogic : ISkippable, ITimedProcess {
        /// <summary>
        /// Persisted room state; every unlock, expand and skip writes here, so the level, size,
        /// blocks and pending timer survive through it.
        /// </summary>
        private readonly RoomData data;
        /// <summary>
        /// Null unless set, in which case the room manager's shared unlock/expand settings apply.
        /// </summary>
        private ISkipSettings customSkipSettings;

        public RoomLogic(IRoomSetupDataInfo rsdi, RoomData data) {
            SetupData = rsdi;
            this.data = data;
        }

        public event Action<RoomLogic> OnExpandOrUnlockComplete;

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public IPersonManager PersonManager { get; set; }

        [Inject] public ICoroutineProvider Coroutiner { get; set; }

        [Inject] public IAnalytics Analytics { get; set; }

        [Inject] public ISkipStrategy SkipStrategy { get; set; }

        [Inject] public IRoomManager RoomManager { get; set; }

        public IRoomSetupDataInfo SetupData { get; }

        public string Name => SetupData.name;

        public RoomType Type => SetupData.roomType;

        public int ExpandLevel => data.expandLevel;

        public RoomCoordinates CurrentSize => data.currentSize;

        public int WallId {
            get => data.wallId;
            set => data.wallId = value;
        }

        public int FloorId {
            get => data.floorId;
            set => data.floorId = value;
        }

        /// <summary>
        /// Null when the room has no blocks array; otherwise one flag per block, in block order.
        /// </summary>
        public bool[] UnlockedBlocks => data.blocks?.Select(x => x.unlocked).ToArray();

        /// <summary>
        /// Only exposes this room as skippable while an unlock timer is pending.
        /// </summary>
        public ISkippable Skippable => data.expandUnlockTimer == null ? null : this;

        /// <summary>
        /// In BlockGrid mode level 1 is the bare unlocked room and each further level adds one
        /// block, so level 3 with blockSize 4 gives 2 * 4 * 4 = 32 cells; levels 0 and 1 give 0.
        /// </summary>
        public int SizeInCells {
            get {
                switch (SetupData.roomExpandMode) {
                    case RoomExpandMode.BlockGrid:
                        return Math.Max(0, data.expandLevel - 1) * SetupData.blockSize *
                               SetupData.blockSize;
                    case RoomExpandMode.SideBySide:
                    default:
                        return data.currentSize.GetSquare();
                }
            }
        }

        public int NumberOfPersonsInQueue => PersonManager
            .persons
            .Values
            .Count(x => x.state == PersonState.InQueue && x.roomName == Name);

        /// <summary>
        /// Null when nobody is queued; ordered by spawnTime, matching the order GetQueueIndex uses.
        /// </summary>
        public Person FirstPersonInQueue => PersonManager
            .persons
            .Values
            .Where(x => x.state == PersonState.InQueue && x.roomName == Name)
            .OrderBy(x => x.spawnTime)
            .FirstOrDefault();

        /// <summary>
        /// Reads the table entry for the current level, so this answers whether the next expand
        /// widens the room; a missing entry means no.
        /// </summary>
        public bool CanExpandX => DataTables.instance.expand
                                      .TryGetValue(RoomExpandInfo.CreateKey(data.expandLevel, Name),
                                          out var info) &&
                                  info.expandWidth > 0;

        public bool CanExpandY => DataTables.instance.expand
                                      .TryGetValue(RoomExpandInfo.CreateKey(data.expandLevel, Name),
                                          out var info) &&
                                  info.expandHeight > 0;

        /// <summary>
        /// Includes the current level, so the tag names the level whose unlock is pending.
        /// </summary>
        public string SkipContextTag => $"{Name}UnlockDuration{data.expandLevel}";

        public SkipMode SkipMode => ExpandUnlockTimer == null
            ? SkipMode.Disabled
            : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

        public ISkipSettings SkipSettings {
            get => customSkipSettings ?? RoomManager.UnlockOrExpandSkipSettings;
            set => customSkipSettings = value;
        }

        /// <summary>
        /// Recomputed from the current clock on each read, since the timer only stores remaining
        /// seconds.
        /// </summary>
        public DateTime EndTime => ExpandUnlockTimer == null
            ? DateTime.MinValue
            : DateTime.UtcNow +
              TimeSpan.FromSeconds(ExpandUnlockTimer.SecondsToFinish);

        public float TotalTime => ExpandUnlockTimer?.SecondsTotal ?? 0;

        public float TimeLeft => ExpandUnlockTimer?.SecondsToFinish ?? 0;

        public Cost SkipCost => ExpandUnlockTimer == null
            ? null
            : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

        private TimerFloat ExpandUnlockTimer => data.expandUnlockTimer;

        /// <summary>
        /// Advances a pending unlock timer by the time the game was closed; rooms without a timer
        /// are unaffected.
        /// </summary>
        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) {
            ExpandUnlockTimer?.FastForward((float) timePassedSinceSave.TotalSeconds);
        }

        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null) {
            if (data.expandUnlockTimer == null) {
                return SkipResult.Failed;
            }

            var settings = customSettings ?? SkipSettings;
            // Captured before the await so the reduction below uses the time left when the skip
            // was requested.
            var timeLeft = TimeLeft;
            var result = await SkipStrategy.TrySkipAsync(settings, timeLeft, SkipContextTag);

            switch (result) {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;
                case SkipResult.Skipped:
                    // A full skip finishes the pending unlock: the timer is dropped and the level
                    // advances, as an instant unlock would.
                    data.expandUnlockTimer = null;
                    ++data.expandLevel;
                    break;
                case SkipResult.TimeReduced:
                    // Moves the timer forward by a share of the remaining time, e.g. SkipRatio 0.5
                    // with 600 seconds left advances it 300 seconds.
                    data.expandUnlockTimer.FastForward(settings.SkipRatio * timeLeft);
                    break;
            }

            // Raised for every non-failed result, including a partial time reduction, so handlers
            // can see a level change or just a shorter timer.
            OnExpandOrUnlockComplete?.Invoke(this);

            return result;
        }

        /// <summary>
        /// Unlike SizeInCells this multiplies by the given level without subtracting one, and
        /// SideBySide rooms always report 0.
        /// </summary>
        public int GetSizeInCellsAtExpandLevel(int expandLevel) {
            switch (SetupData.roomExpandMode) {
                case RoomExpandMode.BlockGrid:
                    return expandLevel * SetupData.blockSize *
                           SetupData.blockSize;
                case RoomExpandMode.SideBySide:
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns -1 for null or non-queued persons; otherwise 0 is the earliest spawn among
        /// queued persons of that person's room, which need not be this room.
        /// </summary>
        public int GetQueueIndex(Person person) {
            if (person == null || person.state != PersonState.InQueue) {
                return -1;
            }

            var persons = PersonManager
                          .persons
                          .Values
                          .Where(x => x.state == PersonState.InQueue &&
                                      x.roomName == person.roomName)
                          .OrderBy(x => x.spawnTime)
                          .ToArray();
            return Array.IndexOf(persons, person);
        }

        /// <summary>
        /// Only upper bounds against the current size are checked here; anything else is left to
        /// IsValid.
        /// </summary>
        public bool IsCoordinatesApproximatelyWithinRoom(
            RoomCoordinates coordinates) =>
            coordinates.IsValid && coordinates.x < data.currentSize.x &&
            coordinates.y < data.currentSize.y;

        public void StartPasserbySpawn(float spawnCheckRate,
            float warmupSpawnCheckRate) {
            // The spawn loop is started only when both a fill-up limit and a spawn chance are
            // configured, since either being zero would make it idle.
            if (SetupData.autoFillUpRoomLimit > 0 &&
                SetupData.queueSpawnChancePerFreeSlotPerMinute > 0) {
                Coroutiner.StartCoroutine(
                    PasserbySpawnJob(spawnCheckRate, warmupSpawnCheckRate));
            }
        }

        /// <summary>
        /// Looks up the entry for expandStage - 1, so stage 3 reads the level-2 entry; unlike the
        /// overload below, it ignores the player's level.
        /// </summary>
        public Cost GetExpandCost(int expandStage) {
            if (!DataTables.instance.expand.TryGetValue(
                RoomExpandInfo.CreateKey(expandStage - 1, Name), out var info)) {
                return null;
            }

            return info.CreateCost();
        }

        public Cost GetExpandCost() {
            if (!DataTables.instance.expand
                           .TryGetValue(RoomExpandInfo.CreateKey(data.expandLevel, Name),
                               out var info)) {
                return null;
            }

            // Null both when the table has no entry for the current level and when the player is
            // below that entry's unlockLevel.
            return PlayerProfile.level < info.unlockLevel
                ? null
                : info.CreateCost();
        }

        public bool TryExpandRequest(int blockIndex) {
            // Level 0 means locked; TryUnlockRequest must move it to level 1 first.
            if (data.expandLevel == 0) {
                Debug.LogError(
                    $"Cannot expand room {Name}, it's at zero expand level, must be unlocked first instead!");
                return false;
            }

            switch (SetupData.roomExpandMode) {
                case RoomExpandMode.SideBySide:
                    // The room may expand if either axis still fits one more step; which axes
                    // actually grow is decided below by the table, not by these checks.
                    var wideEnough = data.currentSize.x + SetupData.expandStep <=
                                     SetupData.maxSizeInCells.x;
                    var longEnough = data.currentSize.y + SetupData.expandStep <=
                                     SetupData.maxSizeInCells.y;
                    var expandCost = GetExpandCost();
                    if (expandCost == null || !(wideEnough || longEnough)) {
                        Debug.LogError(
                            $"Cannot expand room {Name}, it's already reached maximum size.");
                        return false;
                    }

                    // Payment happens before any state change, so a failed purchase leaves size
                    // and level untouched.
                    var manualExpandSucceed = PlayerProfile.SpendMoney(
                        expandCost.ToItemPrice(),
                        new MoneyInfo("Expand", $"ExpandLevel {data.expandLevel}"));
                    if (!manualExpandSucceed) {
                        return false;
                    }

                    if (CanExpandX) {
                        data.currentSize.x += SetupData.expandStep;
                    }

                    if (CanExpandY) {
                        data.currentSize.y += SetupData.expandStep;
                    }

                    // Incremented after the size change so event handlers see the new level and
                    // size together.
                    ++data.expandLevel;
                    OnExpandOrUnlockComplete?.Invoke(this);
                    return true;

                case RoomExpandMode.BlockGrid:
                    // Level 1 is the unlocked room and each block adds a level, so with GetSquare
                    // returning 9 expansion stops once the level reaches 10.
                    if (data.expandLevel >=
                        SetupData.maxSizeInBlocks.GetSquare() + 1) {
                        Debug.LogError(
                            $"Cannot expand room {Name}, already reached maximum size.");
                        return false;
                    }

                    if (blockIndex < 0 || blockIndex >=
                        SetupData.maxSizeInBlocks.GetSquare()) {
                        Debug.LogError(
                            $"Cannot expand room {Name}, requested expand block index is wrong.");
                        return false;
                    }

                    // The blocks array may be shorter than the configured grid, so the index is
                    // checked against it separately.
                    if (data.blocks == null ||
                        blockIndex >= data.blocks.Length) {
                        Debug.LogError(
                            $"Cannot expand room {Name}, wrong setup of room blocks!!! Probable data corruption.");
                        return false;
                    }

                    if (data.blocks[blockIndex].unlocked) {
                        Debug.LogError(
                            $"Cannot expand room {Name}, block is already unlocked!!! Probable data corruption.");
                        return false;
                    }

                    var blockExpandCost = GetExpandCost();
                    if (blockExpandCost == null) {
                        Debug.LogError(
                            $"Cannot expand room {Name}, it's already reached maximum size.");
                        return false;
                    }

                    var blockExpandSucceed = PlayerProfile.SpendMoney(
                        blockExpandCost.ToItemPrice(),
                        new MoneyInfo("Expand", $"ExpandLevel {data.expandLevel}"));
                    if (!blockExpandSucceed) {
                        return false;
                    }

                    // The block is marked and the level raised only after payment succeeds.
                    data.blocks[blockIndex].unlocked = true;
                    ++data.expandLevel;
                    OnExpandOrUnlockComplete?.Invoke(this);
                    return true;

                default:
                    Debug.LogError(
                        $"Expand request is unsupported for expand mode {SetupData.roomExpandMode} (Room name: {Name}).");
                    return false;
            }
        } //TryExpand

        public bool TryUnlockRequest() {
            if (!DataTables.instance.expand.TryGetValue(
                RoomExpandInfo.CreateKey(data.expandLevel, Name),
                out var expandInfo)) {
                Debug.LogError(
                    $"Cannot get expand info from Expand data table for expand level {data.expandLevel} for room {Name}, probably it's size already reached maximum.");
                return false;
            }

            // Only one timed unlock may be pending at a time; a second request is refused before
            // any money is spent.
            if (data.expandUnlockTimer != null) {
                Debug.LogError(
                    $"Invalid room unlock request, unlock is already pending for room '{Name}'.");
                return false;
            }

            var unlockCost = GetExpandCost();
            if (unlockCost == null) {
                Debug.LogError(
                    $"Invalid room unlock request, no unlock cost, probably room '{Name}' is already at max expand level.");
                return false;
            }

            var succeed = PlayerProfile.SpendMoney(unlockCost.ToItemPrice(),
                new MoneyInfo(Name, $"Unlock {data.expandLevel}"));
            if (!succeed) {
                return false;
            }

            // A positive duration leaves the level unchanged until the timer is skipped or
            // completed elsewhere; a zero duration unlocks at once and raises the event.
            if (expandInfo.duration > TimeSpan.Zero) {
                data.expandUnlockTimer =
                    new TimerFloat((float) expandInfo.duration.TotalSeconds);
                Debug.Log(
                    $"Set unlock timer of {expandInfo.duration.TotalSeconds} for expand level {data.expandLevel} (Room name: {Name}).");
            } else {
                ++data.expandLevel;
                OnExpandOrUnlockComplete?.Invoke(this);
            }

            return true;
        }

        private IEnumerator PasserbySpawnJob(float spawnCheckRate,
            float warmupSpawnCheckRate) {
            // Negative marks "never spawned", which forces a spawn on the first pass.
            var lastSpawnTime = -1f;
            yield return null; // wait some time for persons to appear properly

            while (true) {
                var numberOfPersonsSpawned = PersonManager
                                             .persons
                                             .Values
                                             .Count(x => x is PersonPasserby &&
                                                         x.roomName == Name);
                if (numberOfPersonsSpawned < SetupData.autoFillUpRoomLimit) {
                    // the further away from max limitation, the more chances to spawn
                    var chance =
                        (Time.time - lastSpawnTime) *
                        (SetupData.queueSpawnChancePerFreeSlotPerMinute / 60f) *
                        (SetupData.autoFillUpRoomLimit -
                         numberOfPersonsSpawned);
                    // A spawn happens on the first pass, whenever the count is below the queue
                    // limit, or by chance; e.g. 0.6 per free slot per minute, 10 seconds since the
                    // last spawn and 2 free slots gives 10 * 0.01 * 2 = 0.2.
                    var spawnRequested = lastSpawnTime < 0 ||
                                         numberOfPersonsSpawned <
                                         SetupData.autoFillUpQueueLimit ||
                                         UnityEngine.Random.value < chance;

                    if (spawnRequested) {
                        lastSpawnTime = Time.time;
                        PersonManager.CreatePasserby(Name,
                            Person.EntranceMode.ImmediateEntrance);
                        // Counted locally so the wait below reflects this spawn without querying
                        // the person table again.
                        numberOfPersonsSpawned++;
                    }
                }

                // Uses the normal rate once the queue limit is reached, and the warmup rate while
                // still filling it.
                yield return new WaitForSeconds(
                    numberOfPersonsSpawned >= SetupData.autoFillUpQueueLimit
                        ? spawnCheckRate
                        : warmupSpawnCheckRate);
            }
        }
    }
}
