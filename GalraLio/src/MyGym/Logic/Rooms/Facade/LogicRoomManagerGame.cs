/*
 * Runs the in-game side of room management: paid room expansion and timed unlocks priced from the
 * expand data table, wall and floor paint preview and purchase, and coroutines that fill each
 * room's queue and let queued persons in. Expansion, instant unlock and finished timed unlock all
 * end in ExpandOrUnlockComplete, which raises the expand level, saves, raises
 * RoomSizeUpdatedEvent, resizes the presenter and schedules a deferred availability event.
 * Level-ups and profile updates schedule that same event, and a pending job is reused, so bursts
 * of triggers collapse into one send. Queue jobs start at game start for rooms with auto fill-up
 * limits, or on the first queue request for rooms without them. runningQueues blocks a second job
 * per room, and CleanUp stops every job.
 */
using Coroutiner = GalraLio.GymTycoon.Base.Coroutiner;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.GymTycoon.Base;
using GalraLio.GymTycoon.GameData.Persons;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Core.Tween;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Stickets;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Room;
using UnityEngine;
using PersonState = GalraLio.MyGym.Data.Person.PersonState;
using GalraLio.GymTycoon.Core.UI;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.Presentation.UI.Floating;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    [AddComponentMenu("Kingdom/Logic/Rooms/Facade/Logic Room Manager Game")]
    [DisallowMultipleComponent]
    public class LogicRoomManagerGame : LogicRoomManagerBase
    {
        /// <summary>
        /// Seconds each queue job waits between iterations. The spawn chance in
        /// QueueFillAndEntranceJob grows with elapsed time, so this rate also sets how often a
        /// spawn is tried.
        /// </summary>
        [SerializeField] protected float queueUpdateRate = 2.0f;

        /// <summary>
        /// Item being previewed. InitPreview sets it, and a successful ConfirmPurchase or
        /// CancelPurchase clears it.
        /// </summary>
        protected InteriorShopItem itemToBuy_;
        /// <summary>
        /// Active room captured when a preview starts. Preview only repaints the presenter and
        /// leaves this RoomData's wallId and floorId alone, so CancelPurchase can repaint from
        /// them.
        /// </summary>
        protected KeyValuePair<string, RoomData>? wallFloorPreviewRoom;
        /// <summary>
        /// Handle of the pending availability-event coroutine, or null when none is pending.
        /// ScheduleRoomsExpandAvailabilityUpdatedEvent uses it to debounce.
        /// </summary>
        protected IEnumerator roomsExpandAvailabilityUpdatedJob;
        /// <summary>
        /// Names of rooms whose queue job has started. Both start paths check it, so a room never
        /// gets two jobs.
        /// </summary>
        protected List<string> runningQueues = new List<string>(LogicRoomManagerBase.initialRoomDataCapacity);
        /// <summary>
        /// Handles of the started queue coroutines, kept so CleanUp can stop them.
        /// </summary>
        private List<IEnumerator> queueJobs = new List<IEnumerator>();

        /// <summary>
        /// Edit mode is read from the equipment manager and is not stored here.
        /// </summary>
        public override bool isEditMode { get { return gameCore.equipmentManager.isInEditMode; } }
        public override InteriorShopItem itemToBuy { get { return itemToBuy_; } }

        protected override void Subscribe(IPresentationClub presentationClub)
        {
            base.Subscribe(presentationClub);

            // Each handler added here is removed in Unsubscribe. The two lists must stay in step,
            // or handlers would outlive this component.
            RoomSizeUpdatedEvent.Event += OnRoomSizeUpdated;
            LevelUpEvent.Event += OnLevelUp;
            PlayerProfileUpdatedEvent.Event += OnPlayerProfileUpdatedEvent;

        }

        protected override void Unsubscribe(IPresentationClub presentationClub)
        {
            base.Unsubscribe(presentationClub);

            RoomSizeUpdatedEvent.Event -= OnRoomSizeUpdated;
            LevelUpEvent.Event -= OnLevelUp;
            PlayerProfileUpdatedEvent.Event -= OnPlayerProfileUpdatedEvent;
        }

        protected override void PreStart()
        {
            base.PreStart();

            // OnGameStarted removes itself when it runs, so the auto-fill queue start happens once
            // per subscription.
            gameCore.onGameStarted += OnGameStarted;
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            // Stopping the pending availability job and clearing its handle lets the next schedule
            // start a fresh one.
            if (roomsExpandAvailabilityUpdatedJob != null)
            {
                Coroutiner.StopCoroutine(roomsExpandAvailabilityUpdatedJob);
                roomsExpandAvailabilityUpdatedJob = null;
            }

            foreach (var job in queueJobs)
            {
                Coroutiner.StopCoroutine(job);
            }
            queueJobs.Clear();
            // Clearing runningQueues together with the stopped jobs lets later start calls create
            // the queues again.
            runningQueues.Clear();
        }

        public override void FinishEditMode()
        {
            // Ends edit mode by asking to edit the invalid equipment id instead of a real item.
            gameCore.equipmentManager.EditEquipmentRequest(EquipmentData.InvalidId);
        }

        public override int GetExpandStep(string roomName)
        {

            // Unknown rooms get a step of 0.
            if (roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi)) return rsdi.expandStep;

            return 0;
        }

        public override bool CanExpandX(string roomName)
        {

            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                // Expand rows are keyed by expand level and room name. The current level's row
                // describes the next expansion, and a missing row, for example past the last
                // level, means no expansion.
                var key = RoomExpandInfo.CreateKey(roomData.expandLevel, roomName);

                if (DataTables.instance.expand.TryGetValue(key, out RoomExpandInfo expandInfo)) return expandInfo.expandWidth > 0;
            }

            return false;
        }

        public override bool CanExpandY(string roomName)
        {

            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                var key = RoomExpandInfo.CreateKey(roomData.expandLevel, roomName);

                if (DataTables.instance.expand.TryGetValue(key, out RoomExpandInfo expandInfo)) return expandInfo.expandHeight > 0;
            }

            return false;
        }

        public override Cost GetExpandCost(string roomName, int expandStage)
        {

            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                // expandStage counts from 1, so stage n reads the row of level n-1. For example,
                // stage 1 reads the row for level 0. Here the room data only has to exist; its own
                // level is not used.
                var key = RoomExpandInfo.CreateKey(expandStage - 1, roomName);

                if (DataTables.instance.expand.TryGetValue(key, out RoomExpandInfo expandInfo)) return CreateCost(expandInfo);
            }

            return null;
        }

        public override Cost GetExpandCost(string roomName)
        {

            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                var key = RoomExpandInfo.CreateKey(roomData.expandLevel, roomName);

                // The current-level cost is returned only once the player's level reaches the
                // row's unlockLevel. Otherwise the result is null, and that null is what the
                // request methods pass to SpendMoney.
                if (DataTables.instance.expand.TryGetValue(key, out RoomExpandInfo expandInfo)
                    && gameCore.playerProfile.level >= expandInfo.unlockLevel) return CreateCost(expandInfo);
            }

            return null;
        }

        public override TimerFloat GetUnlockTimer(string roomName)
        {

            // Null when the room is unknown or no timed unlock is pending.
            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData)) return roomData.expandUnlockTimer;

            return null;
        }

        public override int GetNextExpandUnlockLevel(string roomName)
        {

            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                var key = RoomExpandInfo.CreateKey(roomData.expandLevel, roomName);

                if (DataTables.instance.expand.TryGetValue(key, out RoomExpandInfo expandInfo)) return expandInfo.unlockLevel;
            }

            // -1 means the room is unknown or has no further expand row.
            return -1;
        }

        public override int GetExpandUnlockLevel(string roomName, int expandStage)
        {

            if (persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                var key = RoomExpandInfo.CreateKey(expandStage - 1, roomName);

                if (DataTables.instance.expand.TryGetValue(key, out RoomExpandInfo expandInfo)) return expandInfo.unlockLevel;
            }

            return -1;
        }

        /// <summary>
        /// Handles two expand modes. SideBySide grows the cell size along the axes the expand row
        /// allows. BlockGrid unlocks one chosen block. Money is always spent before any state
        /// changes, and a failed payment falls through to return false.
        /// </summary>
        public override bool TryExpandRequest(string roomName, int blockIndex)
        {

            if (roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi)
                && persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                if (rsdi.roomExpandMode == RoomExpandMode.SideBySide)
                {
                    // For example, with current size 6, step 2 and max 8, 6 + 2 <= 8 means this
                    // axis can still grow. The request is refused only when neither axis can.
                    bool canExpandSize_X = roomData.currentSize.x + rsdi.expandStep <= rsdi.maxSizeInCells.x;
                    bool canExpandSize_Y = roomData.currentSize.y + rsdi.expandStep <= rsdi.maxSizeInCells.y;

                    if (!canExpandSize_X && !canExpandSize_Y)
                    {
                        Debug.LogErrorFormat("Cannot expand room, already reached maximum size (Room name: {0}).", roomName);
                        return false;
                    }

                    // Cost of the current level. It is null if the player is below the row's
                    // unlock level.
                    var price = GetExpandCost(roomName);

                    if (gameCore.playerProfile.SpendMoney(price, new MoneyInfo("Expand", "ExpandLevel " + roomData.expandLevel.ToString()), true))
                    {
                        // Each axis grows only if the current level's expand row gives it a
                        // nonzero width or height. These checks run before ExpandOrUnlockComplete
                        // raises the level, so they read the same row that was paid for.
                        if (CanExpandX(roomName)) roomData.currentSize.x += rsdi.expandStep;
                        if (CanExpandY(roomName)) roomData.currentSize.y += rsdi.expandStep;
                        PersistentCore.instance.Analytics.GameEvent(roomName + "Expand", new GameEventParam("Level", gameCore.playerProfile.level), new GameEventParam("Expand level", roomData.expandLevel));
                        ExpandOrUnlockComplete(roomData, rsdi);

                        return true;
                    }
                }
                else if (rsdi.roomExpandMode == RoomExpandMode.BlockGrid)
                {
                    // With GetSquare() returning N, expansion is refused once expandLevel reaches
                    // N + 1.
                    if (roomData.expandLevel >= rsdi.maxSizeInBlocks.GetSquare() + 1)
                    {
                        Debug.LogErrorFormat("Cannot expand room, already reached maximum size (Room name: {0}).", roomName);
                        return false;
                    }

                    // blockIndex must lie in [0, N) for the configured block grid.
                    if (blockIndex < 0 || blockIndex >= rsdi.maxSizeInBlocks.GetSquare())
                    {
                        Debug.LogErrorFormat("Cannot expand room, requested expand block index is wrong (Room name: {0}).", roomName);
                        return false;
                    }

                    // The saved blocks array must also exist and be long enough to index.
                    // Otherwise the setup and the save disagree.
                    if (roomData.blocks == null || blockIndex >= roomData.blocks.Length)
                    {
                        Debug.LogErrorFormat("Cannot expand room, wrong setup of room blocks!!! Probable data corruption. (Room name: {0}).", roomName);
                        return false;
                    }

                    // Paying again for an unlocked block is refused.
                    if (roomData.blocks[blockIndex].unlocked)
                    {
                        Debug.LogErrorFormat("Cannot expand room, block is already unlocked!!! Probable data corruption. (Room name: {0}).", roomName);
                        return false;
                    }

                    var price = GetExpandCost(roomName);

                    if (gameCore.playerProfile.SpendMoney(price, new MoneyInfo("Expand", "ExpandLevel " + roomData.expandLevel.ToString()), true))
                    {
                        // In this mode only the block flag changes and currentSize is left as is.
                        // The presenter receives the block flags from ExpandOrUnlockComplete.
                        roomData.blocks[blockIndex].unlocked = true;
                        PersistentCore.instance.Analytics.GameEvent(roomName + "Expand", new GameEventParam("Level", gameCore.playerProfile.level), new GameEventParam("Expand level", roomData.expandLevel));
                        ExpandOrUnlockComplete(roomData, rsdi);

                        return true;
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Expand request is unsupported for expand mode {0} (Room name: {1}).", rsdi.roomExpandMode, roomName);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Pays for the current level. A positive duration then starts a saved countdown, which
        /// CompleteUnlockRequest finishes later; a zero or negative duration completes at once. A
        /// missing expand row for the current level means nothing is left to unlock.
        /// </summary>
        public override bool TryUnlockRequest(string roomName)
        {

            if (roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi)
                && persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {
                var key = RoomExpandInfo.CreateKey(roomData.expandLevel, roomName);

                if (DataTables.instance.expand.TryGetValue(key, out RoomExpandInfo expandInfo))
                {
                    // Only one timed unlock can be pending per room. A second request is rejected
                    // instead of being charged twice.
                    if (roomData.expandUnlockTimer == null)
                    {
                        var price = GetExpandCost(roomName);

                        if (gameCore.playerProfile.SpendMoney(price, new MoneyInfo(roomName, "Unlock " + roomData.expandLevel.ToString()), true))
                        {
                            if (expandInfo.duration > System.TimeSpan.Zero)
                            {
                                // The timer runs in seconds. For example, a 90-minute duration
                                // starts at 5400.
                                roomData.expandUnlockTimer = new TimerFloat((float)expandInfo.duration.TotalSeconds);
                                Debug.LogFormat("Set unlock timer of {0} for expand level {1} (Room name: {2}).", expandInfo.duration.TotalSeconds, roomData.expandLevel, roomName);
                                // Saving immediately keeps the paid-for countdown across a
                                // restart.
                                ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);
                                PersistentCore.instance.Analytics.GameEvent(roomName + "Expand", new GameEventParam("Level", gameCore.playerProfile.level), new GameEventParam("Expand level", roomData.expandLevel));
                                if (rsdi.roomType == RoomType.JuiceBar)
                                {
                                    PersistentCore.instance.Analytics.TutorialStepEvent(TutorialStepId.JuiceBarUnlock);
                                }
                            }
                            else
                            {
                                // Instant unlock skips the timer, the save and the analytics
                                // above, because ExpandOrUnlockComplete saves by itself.
                                ExpandOrUnlockComplete(roomData, rsdi);
                            }

                            return true;
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("Invalid request, unlock is already pending for this room (Room name: {0}).", roomName);
                        return false;
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Cannot get expand info from Expand data table for expand level {0}, probably size reached maximum (Room name: {1}).", roomData.expandLevel, roomName);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Finishes a pending timed unlock. If time remains, the player pays a bucks-only skip
        /// price derived from the remaining seconds. An expired timer, or a skip price of 0,
        /// completes for free.
        /// </summary>
        public override bool CompleteUnlockRequest(string roomName)
        {

            if (roomsSetupDataInfo.TryGetValue(roomName, out IRoomSetupDataInfo rsdi)
                && persistentData.roomsData.TryGetValue(roomName, out RoomData roomData))
            {

                if (roomData.expandUnlockTimer != null)
                {
                    if (roomData.expandUnlockTimer.secondsToFinish > 0.0f)
                    {
                        // Remaining seconds are truncated before pricing. For example, 12.7
                        // seconds is priced as 12.
                        int bucksPrice = DynamicPrice.GetSkipCost((int)roomData.expandUnlockTimer.secondsToFinish);

                        if (bucksPrice > 0)
                        {
                            var skipPrice = new Cost(Cost.CostType.BucksOnly, bucksPrice, 0);
                            if (!playerProfile.SpendMoney(skipPrice, new MoneyInfo("Skip", string.Format("{0}UnlockDuration", roomName)), false))
                            {
                                // If the skip payment fails, the timer is kept so the unlock can
                                // still finish later.
                                return false;
                            }
                        }
                    }

                    // The timer is cleared before completion, so GetUnlockTimer returns null
                    // afterward and TryUnlockRequest may start the next level's unlock.
                    roomData.expandUnlockTimer = null;

                    ExpandOrUnlockComplete(roomData, rsdi);
                    // Only the unlock path sends this event, on top of the size update from
                    // ExpandOrUnlockComplete.
                    SendOnRoomUnlockCompleteEvent(roomName);

                    return true;
                }
                else
                {
                    Debug.LogErrorFormat("There is no pending unlock request for this room (Room name: {0}).", roomName);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the queue zone for a person's slot index, provided the index is below the room's
        /// current queue capacity. run is true for slots before queueRunThreshold. For example,
        /// with threshold 2, slots 0 and 1 run and slot 2 walks.
        /// </summary>
        public override bool GetPersonQueueCandidateZoneName(Person person, int queueIndex, out string queueZoneName, out bool run)
        {

            if (person != null
                && persistentData.roomsData.ContainsKey(person.roomName)
                && roomsSetupDataInfo.TryGetValue(person.roomName, out IRoomSetupDataInfo rsdi)
                && queueIndex < GetRoomCurrentQueueMaxPlaces(rsdi, false))
            {
                queueZoneName = queueZoneNamePrefix + queueIndex.ToString();
                run = queueIndex < rsdi.queueRunThreshold;

                // Rooms with both auto fill-up limits at 0 get their queue job here, on first use.
                // OnGameStarted covers rooms with a positive limit, and runningQueues guards
                // against either path starting a duplicate.
                if (rsdi.autoFillUpQueueLimit == 0
                    && rsdi.autoFillUpRoomLimit == 0
                    && !runningQueues.Contains(rsdi.name))
                {
                    runningQueues.Add(rsdi.name);
                    var job = QueueFillAndEntranceJob(rsdi);
                    queueJobs.Add(job);
                    Coroutiner.StartCoroutine(job);
                }

                return true;
            }
            else
            {
                // Out parameters must be assigned even on failure.
                queueZoneName = null;
                run = false;

                return false;
            }
        }

        /// <summary>
        /// Starts a preview only when a room is active and the item is not already owned. The item
        /// is shown as both wall and floor on the presenter while the saved RoomData stays
        /// unchanged.
        /// </summary>
        public override bool InitPreview(InteriorShopItem item, System.Action<bool> OnFinishedPreview)
        {

            if (_activeRoom != null
                && !gameCore.shopUltimate.IsInteriorOwned(item))
            {
                itemToBuy_ = item;

                wallFloorPreviewRoom = _activeRoom;
                Presenter.SetWall(_activeRoom.Value.Key, item.Id);
                Presenter.SetWall(_activeRoom.Value.Key, item.Id);
                Presenter.SetFloor(_activeRoom.Value.Key, item.Id);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Charges for the previewed item and registers it with the shop. The item is then written
        /// into the active room's wall and/or floor id, depending on which the presenter recognises
        /// the id as. The saved id is set before the event is sent, so listeners read the new
        /// value.
        /// </summary>
        public override bool ConfirmPurchase()
        {

            if (itemToBuy_ != null)
            {

                if (_activeRoom != null)
                {

                    if (!gameCore.shopUltimate.IsInteriorOwned(itemToBuy_))
                    {

                        if (gameCore.playerProfile.SpendMoney(itemToBuy_.Cost, new MoneyInfo("Paint", "paint_" + itemToBuy_.Id), false))
                        {
                            gameCore.shop.AddInterior(itemToBuy_);

                            // An id may match the wall, the floor, both or neither. Each match is
                            // applied on its own.
                            if (Presenter.IsIdxWall(_activeRoom.Value.Key, itemToBuy_.Id))
                            {

                                _activeRoom.Value.Value.wallId = itemToBuy_.Id;

                                StaticEvent<WallSetEvent.Delegate, string, int>.Send(_activeRoom.Value.Key, _activeRoom.Value.Value.wallId);

                                Presenter.SetWall(_activeRoom.Value.Key, _activeRoom.Value.Value.wallId);
                            }

                            if (Presenter.IsIdxFloor(_activeRoom.Value.Key, itemToBuy_.Id))
                            {

                                _activeRoom.Value.Value.floorId = itemToBuy_.Id;

                                StaticEvent<FloorSetEvent.Delegate, string, int>.Send(_activeRoom.Value.Key, _activeRoom.Value.Value.floorId);
                                Presenter.SetFloor(_activeRoom.Value.Key, _activeRoom.Value.Value.floorId);
                            }

                            // Clearing the preview state ends the preview. If payment fails, both
                            // fields are kept, so the preview can still be confirmed or cancelled.
                            this.itemToBuy_ = null;
                            this.wallFloorPreviewRoom = null;

                            return true;
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("LogicClub: IShopPurchaseProtocol.ConfirmPurchase: item '{0}' is already purchased.", itemToBuy_.Name);
                    }
                }
                else
                {
                    Debug.LogError("LogicClub: IShopPurchaseProtocol.ConfirmPurchase: itemToBuy is null.");
                }
            }
            else
            {
                Debug.LogError("LogicClub: IShopPurchaseProtocol.ConfirmPurchase: itemToBuy is null.");
            }

            return false;
        }

        /// <summary>
        /// Repaints from the snapshot room's saved ids. Preview never changed those ids, so this
        /// shows what the room had before.
        /// </summary>
        public override void CancelPurchase()
        {
            if (wallFloorPreviewRoom != null)
            {
                Presenter.SetWall(wallFloorPreviewRoom.Value.Key, wallFloorPreviewRoom.Value.Value.wallId);
                Presenter.SetFloor(wallFloorPreviewRoom.Value.Key, wallFloorPreviewRoom.Value.Value.floorId);
            }

            itemToBuy_ = null;
        }

        /// <summary>
        /// Applies an already owned item to the active room without charging, then saves and
        /// repaints. _activeRoom must be set, because reading .Value on an empty nullable throws
        /// InvalidOperationException.
        /// </summary>
        public override void RestoreOwnedItem(InteriorShopItem item)
        {

            if (Presenter.IsIdxWall(_activeRoom.Value.Key, item.Id))
            {
                _activeRoom.Value.Value.wallId = item.Id;
            }

            if (Presenter.IsIdxFloor(_activeRoom.Value.Key, item.Id))
            {
                _activeRoom.Value.Value.floorId = item.Id;
            }

            ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);

            Presenter.SetWall(_activeRoom.Value.Key, _activeRoom.Value.Value.wallId);
            Presenter.SetFloor(_activeRoom.Value.Key, _activeRoom.Value.Value.floorId);
        }

        protected override void RoomsPostInit()
        {
            base.RoomsPostInit();

            // After rooms are initialised, listeners get an initial expand-availability update.
            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        /// <summary>
        /// Common ending for every expansion and unlock. The level is raised first, so the event,
        /// the presenter and the next availability check all see the new level.
        /// </summary>
        private void ExpandOrUnlockComplete(RoomData roomData, IRoomSetupDataInfo rsdi)
        {
            roomData.expandLevel++;
            // Block unlock flags are copied for the presenter. They are null for rooms without
            // blocks, such as SideBySide rooms.
            bool[] unlockedBlocks = roomData.blocks == null ? null : roomData.blocks.Select(x => x.unlocked).ToArray();

            ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);

            StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Send(rsdi.name, roomData, rsdi);
            Presenter.SetSize(rsdi.name, roomData.expandLevel, roomData.currentSize, unlockedBlocks, true);

            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        private void OnRoomSizeUpdated(string roomName, RoomData roomData, IRoomSetupDataInfo rsdi)
        {
            // When a SportClub reaches expand level 1, its first completed expansion or unlock,
            // one boxer of random gender is created (the loop runs once) and the new sportsman is
            // saved.
            if (rsdi.roomType == RoomType.SportClub && roomData.expandLevel == 1)
            {
                for (int i = 0; i < 1; i++)
                {
                    gameCore.sportsmen.CreateSportsman(SportsmanType.Boxer, Random.value < 0.5f ? PersonAppearance.Gender.Female : PersonAppearance.Gender.Male, new MoneyInfo(string.Empty, string.Empty));
                }

                ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);
            }
        }

        private void OnLevelUp(int level)
        {
            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        private void OnPlayerProfileUpdatedEvent()
        {
            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        /// <summary>
        /// Any number of triggers before the job runs produce one send, because a pending job is
        /// reused instead of started again.
        /// </summary>
        private void ScheduleRoomsExpandAvailabilityUpdatedEvent()
        {
            if (roomsExpandAvailabilityUpdatedJob == null)
            {
                roomsExpandAvailabilityUpdatedJob = SendRoomsExpandAvailabilityUpdatedEventJob();
                Coroutiner.StartCoroutine(roomsExpandAvailabilityUpdatedJob);
            }
        }

        private IEnumerator SendRoomsExpandAvailabilityUpdatedEventJob()
        {
            // Yields once before sending, so triggers raised in the same step collapse into a
            // single event.
            yield return 0;

            SendOnRoomsExpandAvailabilityUpdatedEvent();
            // The handle is cleared only after sending, so later triggers schedule a new job.
            roomsExpandAvailabilityUpdatedJob = null;
        }

        /// <summary>
        /// Starts queue jobs for every room that exists in the save and has a positive auto fill-up
        /// limit.
        /// </summary>
        private void OnGameStarted(bool isFreshInstall)
        {
            this.gameCore.onGameStarted -= OnGameStarted;

            foreach (var rsdi in roomsSetupDataInfo.Values)
            {

                if (this.persistentData.roomsData.ContainsKey(rsdi.name)
                    && (rsdi.autoFillUpQueueLimit > 0 || rsdi.autoFillUpRoomLimit > 0)
                    && !runningQueues.Contains(rsdi.name))
                {
                    runningQueues.Add(rsdi.name);
                    var job = QueueFillAndEntranceJob(rsdi);
                    queueJobs.Add(job);
                    Coroutiner.StartCoroutine(job);
                }
            }
        }

        /// <summary>
        /// Per-room loop. It first reorders the queue, waits an optional start delay, and then,
        /// every queueUpdateRate seconds, takes one action: let the first queued person in, auto
        /// fill the room, or maybe spawn one person into the queue.
        /// </summary>
        private IEnumerator QueueFillAndEntranceJob(IRoomSetupDataInfo rsdi)
        {
            // A negative value means nothing has been spawned into the queue yet, which forces the
            // first queue spawn.
            float lastSpawnTime = -1.0f;

            yield return null;
            // Persons restored in the queue are assigned slots before anyone enters or spawns.
            UpdateQueue(rsdi);

            if (rsdi.delayQueueStart > 0.0f)
            {
                yield return new WaitForSeconds(rsdi.delayQueueStart);
            }
            else
            {
                yield return null;
            }

            while (true)
            {
                var personInQueue = GetFirstPersonInQueue(rsdi);

                // Letting a queued person in takes priority over spawning. At most one person
                // enters per tick.
                if (personInQueue != null && IsRoomNeedsPerson(rsdi))
                {
                    personInQueue.EnterRoom(Person.EntranceMode.ImmediateEntranceFast);
                    // Reindexing moves the remaining persons up one slot.
                    UpdateQueue(rsdi);
                }
                else if (!rsdi.noSpawnWhenTutorialRunning || !gameCore.quests.tutorial.isRunning)
                {
                    // Reached only when the room's tutorial gate is off or no tutorial is running.
                    // Auto fill-up spawns straight into the room and bypasses the queue.
                    if (IsRoomNeedsPersonAutoFillUp(rsdi))
                    {
                        SpawnPerson(rsdi, Person.EntranceMode.ImmediateEntranceFast);
                    }
                    else
                    {
                        int queueSize = GetNumberOfPersonsInQueue(rsdi);
                        int queueMaxSize = GetRoomCurrentQueueMaxPlaces(rsdi, true);

                        if (queueSize < queueMaxSize)
                        {

                            // A queue spawn is forced when nothing has spawned yet, the queue is
                            // empty, or the player is below adaptiveSpawnRateStartLevel. Otherwise
                            // the chance is elapsed seconds × per-minute chance / 60 × free slots.
                            // For example, a chance of 6 per minute, 5 seconds elapsed and 2 free
                            // slots give 5 × 0.1 × 2 = 1.0, a certain spawn. With 2 seconds and 1
                            // free slot the chance is 0.2.
                            if (lastSpawnTime < 0.0f
                                || queueSize == 0
                                || gameCore.playerProfile.level < rsdi.adaptiveSpawnRateStartLevel
                                || Random.value < (Time.time - lastSpawnTime) * (rsdi.queueSpawnChancePerFreeSlotPerMinute / 60.0f) * (queueMaxSize - queueSize))
                            {
                                // Only queue spawns reset the timer, so auto fill-up spawns leave
                                // the spawn chance unchanged.
                                lastSpawnTime = Time.time;
                                SpawnPerson(rsdi, Person.EntranceMode.GoToQueue);
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(queueUpdateRate);
            }
        }

        /// <summary>
        /// The auto fill-up limit is capped by the real capacity. For example, with a limit of 5
        /// and a capacity of 3, a club fills until 3 visitor quests exist. A limit of 0 turns auto
        /// fill-up off, and room types other than Club and JuiceBar never auto fill.
        /// </summary>
        private bool IsRoomNeedsPersonAutoFillUp(IRoomSetupDataInfo rsdi)
        {

            if (rsdi.roomType == RoomType.Club)
            {
                return rsdi.autoFillUpRoomLimit > 0
                    && gameCore.quests.visitorQuests.quests.Count < System.Math.Min(rsdi.autoFillUpRoomLimit, roomCapacity.GetStyleCapacity(rsdi.name));
            }
            else if (rsdi.roomType == RoomType.JuiceBar)
            {
                return rsdi.autoFillUpRoomLimit > 0
                    && gameCore.juiceBar.GetCurrentClientsCount() < System.Math.Min(rsdi.autoFillUpRoomLimit, gameCore.juiceBar.GetMaxClientsCount());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tells whether a queued person may enter. For a club that means fewer visitor quests than
        /// the style capacity; for a juice bar, fewer entered clients than its maximum. Other room
        /// types never admit from the queue.
        /// </summary>
        private bool IsRoomNeedsPerson(IRoomSetupDataInfo rsdi)
        {

            if (rsdi.roomType == RoomType.Club)
            {
                return gameCore.quests.visitorQuests.quests.Count < roomCapacity.GetStyleCapacity(rsdi.name);
            }
            else if (rsdi.roomType == RoomType.JuiceBar)
            {
                return gameCore.juiceBar.GetEnteredClientsCount() < gameCore.juiceBar.GetMaxClientsCount();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clubs spawn visitors and juice bars spawn juicers. Other room types spawn nothing and
        /// return null.
        /// </summary>
        private Person SpawnPerson(IRoomSetupDataInfo rsdi, Person.EntranceMode entranceMode)
        {

            if (rsdi.roomType == RoomType.Club)
            {
                return gameCore.personManager.CreateVisitor(rsdi.name, entranceMode);
            }
            else if (rsdi.roomType == RoomType.JuiceBar)
            {
                return gameCore.personManager.CreateJuicer(rsdi.name, entranceMode);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gives queued persons of this room their zones in spawn order, oldest first, so the
        /// person who has waited longest holds slot 0.
        /// </summary>
        private void UpdateQueue(IRoomSetupDataInfo rsdi)
        {
            var inQueue = from x in gameCore.personManager.persons.Values
                          where x.state == PersonState.InQueue && x.roomName == rsdi.name
                          orderby x.spawnTime ascending
                          select x;

            if (inQueue != null)
            {
                int queueIndex = 0;

                foreach (var person in inQueue)
                {
                    string queueZoneName = queueZoneNamePrefix + queueIndex.ToString();

                    // For example, three queued persons spawned at times 3, 1 and 2 get zones
                    // prefix0 (time 1), prefix1 (time 2) and prefix2 (time 3).
                    person.MoveInQueue(queueZoneName);

                    queueIndex++;
                }
            }
        }
    }
}
