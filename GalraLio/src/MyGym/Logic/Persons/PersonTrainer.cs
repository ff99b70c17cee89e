/*
 * Models a trainer character who takes gym visitors on as clients and trains them, with each
 * client held in a slot (TrainingClientLogic) whose client id is stored in the trainer's saved
 * data. Slots are rebuilt from those ids by SetupClients on creation and on load, so they must
 * exist before anything reads clients. AssignClient turns a visitor into a trainer client and
 * fills the first Empty slot; UnassignClient clears it and shifts later clients forward.
 * TryToStartWork is the shared entry point that returns the trainer to Idle or starts a
 * TaskTrainerWork once SelectNextTrainingClient finds a client. In the Refused state the trainer
 * listens for equipment becoming idle and goes back to Idle when an unfinished client could use
 * it.
 */
namespace GalraLio.MyGym.Logic.Persons
{
    using Core;
    using Data;
    using Data.Estate;
    using Data.Person;
    using Data.Person.Info;
    using Data.PlayerProfile;
    using Estate;
    using Estate.Events;
    using Persons.Events;
    using Persons.Tasks;
    using Serialization;
    using System;
    using System.Linq;
    using GalraLio.MyGym.Logic.Trainers;
    using UnityEngine;
    using View.UI;


    public class PersonTrainer : Person, IPersonTrainerInfo
    {
        public bool needToUpdateOverheadUI = true;
        /// <summary>
        /// Shared by every trainer and built once, by the first constructor call, from the exp
        /// column of the trainer level table.
        /// </summary>
        static ExperienceLevels expLevels;
        TrainingClientLogic[] clients_;
        /// <summary>
        /// Index into clients_ of the client currently being served; -1 means none, and
        /// currentTrainingClient then returns null.
        /// </summary>
        int currentTrainingClientIdx = -1;

        const string NEW_EQUIPMENT_TXT = "TrainerNewEquipment";
        const string NEW_CLIENT_TXT = "TrainerNewMaxClients";
        const string NEW_COINS_BONUS_TXT = "TrainerNewCoinsBonus";

        static readonly string trainerSpawnRoomZoneName = "trainer_spawn";
        static readonly string trainerDespawnRoomZoneName = "trainer_despawn";
        static readonly string trainerLobbyRoomZoneName = "trainer_lobby";
        static readonly string trainerWorkZoneName = Data.Room.CharacterDestination.wholeRoom;

        public PersonTrainer(IPersonManager personManager, PersonTrainerData personData)
            : base(personManager, personData)
        {
            // Later constructor calls reuse the first table snapshot, so the level table must be
            // loaded before any trainer is built.
            if (expLevels == null)
            {
                // static, so it's done once for all trainers
                var tables = DataTables.instance.trainerLevels;
                var expLevelsArr = tables.Select(x => x.exp).ToArray();
                expLevels = new ExperienceLevels(expLevelsArr);
            }
        }

        protected PersonTrainerData data
        {
            get { return (PersonTrainerData)(object)(base.data); }
        }

        public override bool isPlayerControllable
        {
            get { return canSetTask; }
        }

        public override bool canBeTrainedByPlayer
        {
            get { return false; }
        }

        public override bool canSetTask
        {
            get
            {
                // Tasks may be set only in Idle, ExerciseComplete or Refused, and only when there
                // is no task or the current one can be interrupted; isPlayerControllable mirrors
                // this.
                return ((data.state == PersonState.Idle || data.state == PersonState.ExerciseComplete || data.state == PersonState.Refused)
                    && (task == null || task.interruptable));
            }
        }

        public override bool canPerformIdleRoutines
        {
            // Idle routines are blocked while a training client is selected, even in Idle or
            // InQueue.
            get { return (state == PersonState.Idle || state == PersonState.InQueue) && currentTrainingClientIdx < 0; }
        }

        public override bool useExtendedIdleAnimation
        {
            // Always false in the queue or at the room entrance; elsewhere it follows canSetTask.
            get { return (state != PersonState.InQueue && state != PersonState.WaitAtRoomEntrance) ? canSetTask : false; }
        }

        public override int stoppedAvoidanceDelta
        {
            // 15 only while the current client's slot is InProgress; 11 when no client is selected
            // or the slot is in any other state.
            get { return (currentTrainingClient == null || currentTrainingClient.state != TrainerClientType.InProgress) ? 11 : 15; }
        }

        public override string spawnRoomZoneName
        {
            get { return trainerSpawnRoomZoneName; }
        }

        public override string despawnRoomZoneName
        {
            get { return trainerDespawnRoomZoneName; }
        }

        public override string lobbyRoomZoneName
        {
            get { return trainerLobbyRoomZoneName; }
        }

        public override string idleZoneName
        {
            get { return trainerWorkZoneName; }
        }

        public string expTxt
        {
            get { return GetExpText(); }
        }

        public float expProgress
        {
            get { return GetExpProgress(); }
        }

        public int clientsMax
        {
            get { return GetMaxClients(); }
        }

        public bool hasFreeSlot
        {
            // Only Empty slots count, so slots Locked above the level's client limit never make
            // this true.
            get { return GetFirstFreeSlot() != null; }
        }

        public bool canLevelUp
        {
            get { return CanLevelUp(); }
        }

        public TrainingClientLogic[] clients
        {
            get { return clients_; }
        }

        public int coinsBonus
        {
            get { return GetCoinsBonus(); }
        }

        public TrainerUnlockInfo nextUnlock
        {
            get { return GetNextUnlock(); }
        }

        public override bool isSelectable
        {
            get
            {
                return base.isSelectable ||
                       state == PersonState.Refused;
            }
        }

        #region Trainer to Client

        public TrainingClientLogic currentTrainingClient
        {
            get { return (currentTrainingClientIdx < 0) ? null : clients_[currentTrainingClientIdx]; }
        }

        #endregion

        #region Person lifecycle

        /// <summary>
        /// Hides the base factory and matches the exact runtime type, so data of any subclass of
        /// PersonTrainerData yields null.
        /// </summary>
        public static new Person Instantiate(IPersonManager personManager, PersonData personData, bool strict)
        {
            if (personData.GetType() == typeof(PersonTrainerData))
            {
                var trainerData = personData as PersonTrainerData;
                return new PersonTrainer(personManager, trainerData);
            }
            else
            {
                return null;
            }
        }

        public override void OnPostCreate(EntranceMode entranceMode)
        {
            // Slots are rebuilt before the idle task and base creation, so code that reads clients
            // afterwards finds them filled.
            SetupClients();
            SetTask(new TaskIdle());
            base.OnPostCreate(entranceMode);
        }

        public override void OnLoaded()
        {
            SetupClients();
            // OnStateChanged removes the equipment handler when leaving Refused, so subscribing
            // first keeps that removal paired with an add.
            if (state == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event += OnEquipmentStateChangedEvent;

                // such a dirty hack, but it doesn't seem that we can save states on the fly while loading the game.
                ChangeState(PersonState.Idle);
            }
            SetTask(new TaskIdle());
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);

            // kick unsuitable clients to find out, maybe our level was changed on server
            var assignedClients = clients.Where(c => c.assigned).Select(c => c.client).ToArray();
            foreach (var assignedClient in assignedClients)
            {
                // Only unclaimed quests whose required trainer level is above the current level
                // cause a kick; claimed quests stay put.
                if (assignedClient.visitorQuest != null
                    && !assignedClient.visitorQuest.Claimed
                    && assignedClient.visitorQuest.TrainerLevel > level)
                {
                    Debug.LogWarningFormat("Assigned client ({0}) has level requirement ({1}) higher than our level ({2}), trying to kick it!",
                        assignedClient.id, assignedClient.visitorQuest.TrainerLevel, level);
                    assignedClient.KickRequest();
                }
            }

            // Runs after the kicks so work selection sees the slots as they are after any
            // removals.
            TryToStartWork();
        }

        public override PersonData Destroy(bool gameEnd = false)
        {
            // The handler is attached only while Refused, so it is removed only in that state.
            if (state == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event -= OnEquipmentStateChangedEvent;
            }
            return base.Destroy(false);
        }

        #endregion

        #region Trigger functions

        /// <summary>
        /// Trainers can't be kicked and never use equipment themselves; the three equipment checks
        /// below also always refuse.
        /// </summary>
        public override bool KickRequest()
        {
            return false;
        }

        public override bool CanUseEquipment(Equipment equipment, int tier)
        {
            return false;
        }

        public override bool CanUseEquipment(Equipment equipment)
        {
            return false;
        }

        public override bool TryToUseEquipment(Equipment equipment, Exercise exercise, ExerciseInitiator initiator,
                                               TimeSpan? customDuration = null,
                                               MovementSettings customMovementSettings = null)
        {
            return false;
        }

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            // The equipment handler lives exactly as long as the Refused state.
            if (oldState == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event -= OnEquipmentStateChangedEvent;
            }

            // Any state other than Idle drops the trainer from selection.
            if (newState != PersonState.Idle)
                personManager.DeselectCharacterIfSelectedRequest(id);

            if (newState == PersonState.Idle)
            {
                // Before the game starts, entering Idle doesn't start work; OnPostLoad calls
                // TryToStartWork itself once loading is done.
                if (personManager.gameCore.isGameStarted)
                {
                    TryToStartWork();
                }
            }
            else if (newState == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event += OnEquipmentStateChangedEvent;
            }
        }

        protected override void SetName(string name)
        {
            base.SetName(name);
        }
        #endregion

        #region Trainer functions
        public void AddExp(int exp)
        {
            // Zero or negative amounts are ignored and no event is sent; experience never changes
            // the level here, which needs a separate LevelUp call.
            if (exp > 0)
            {
                data.experience += exp;
                CharacterExperienceUpdatedEvent.Send(this, exp);
            }
        }

        public void LevelUp()
        {
            int curLevel = level;
            // -1 from the table lookup is treated as the top level, levelUpsData.Length.
            int nextLevel = expLevels.GetLevelByTable(data.experience);
            if (nextLevel == -1)
            {
                nextLevel = expLevels.levelUpsData.Length;
            }

            if (nextLevel > curLevel)
            {
                // The level jumps straight to the computed one, so several levels can be gained in
                // one call.
                data.level = nextLevel;

                if (canSetTask)
                    // we can't change level during taskWork, so it'll take a while because change should be after ExerciseComplete;
                    ResetTasks();

                PlayEmoteAnimationEvent.Send(this, AnimationSocial.VictoryJump, greet: true);
                CharacterLevelUpEvent.Send(this, nextLevel);

                // Called so any new client slots or a freshly reset task are put to use at once.
                TryToStartWork();
            }
            else
            {
                // Reached when the experience doesn't yet reach a higher level; CanLevelUp makes
                // the same check without side effects.
                Debug.LogError("PersonTrainer : can't level up");
            }
        }

        public bool CanAssignVisitor(PersonVisitor visitor)
        {
            // Requires the exact PersonVisitor type, a task-settable visitor with a quest, and a
            // quest trainer level no higher than this trainer's; for example, a level 2 quest fits
            // trainers of level 2 and up.
            if (visitor != null &&
                visitor.GetType() == typeof(PersonVisitor) &&
                visitor.canSetTask &&
                visitor.visitorQuest != null &&
                visitor.visitorQuest.TrainerLevel <= level)
            {
                return true;
            }
            return false;
        }

        public PersonTrainerClient AssignClient(Person client)
        {
            var visitor = client as PersonVisitor;
            if (CanAssignVisitor(visitor))
            {
                var trainingClientLogic = GetFirstFreeSlot();
                if (trainingClientLogic != null)
                {
                    // BecameTrainerClient replaces the visitor with a new trainer client object,
                    // and that object is the one stored and returned.
                    var trainerClient = personManager.BecameTrainerClient(visitor, client.roomName);
                    visitor = null; // can no longer use visitor, because it has changed
                    // The slot setter also writes the client's id into the trainer's saved
                    // clientIds.
                    trainingClientLogic.client = trainerClient;
                    TryToStartWork();

                    // Saved on this frame so the new assignment persists right away.
                    personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

                    return trainerClient;
                }
                else
                {
                    Debug.LogError("Cannot assign client: no free slots.");
                }
            }
            else
            {
                Debug.LogWarningFormat("Client is not a visitor or in wrong state. Type: {0}, state: {1}.", client.GetType().Name, client.state);
            }
            return null;
        }

        public bool UnassignClient(PersonTrainerClient client)
        {
            foreach (var trainingClient in clients_)
            {
                // Matches by reference, not by id, so only the exact client object held in a slot
                // is removed.
                if (trainingClient.client != null && ReferenceEquals(trainingClient.client, client))
                {
                    trainingClient.client = null;
                    // Compacts the slots so the freed slot moves toward the end.
                    ReorderClientsInSlots();

                    personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

                    return true;
                }
            }
            return false;
        }

        public void ResetCurrentTrainingClient()
        {
            currentTrainingClientIdx = -1;
        }

        /// <summary>
        /// Selects training client, which is not InProgress state already
        /// </summary>
        public bool SelectNextTrainingClient()
        {
            // The search starts after the current slot and wraps; with 3 slots and current index 1
            // the order is 2, 0, 1, and with index -1 it is 0, 1, 2.
            int start = currentTrainingClientIdx + 1;
            currentTrainingClientIdx = -1; // if a matching client isn't found, then negative value will be returned by this function

            int firstAvailableButInProgress = -1;
            // Select only client which is not serving someone else yet
            for (int i = 0; i < clients_.Length; i++)
            {
                // make sure to loop the check around the clients array
                int idx = (i + start) % clients_.Length;
                var trainingClientLogic = clients_[idx];

                // Only InProgress slots are considered; Empty, Locked and Done ones are skipped.
                if (trainingClientLogic.state == TrainerClientType.InProgress)
                {
                    var client = trainingClientLogic.client;
                    // keep a training client in reserves if nobody else is found
                    if (client.isTraining && firstAvailableButInProgress < 0)
                    {
                        firstAvailableButInProgress = idx;
                    }
                    else if (client.canSetTask && client.visitorQuest != null && !client.visitorQuest.Completed)
                    {
                        currentTrainingClientIdx = idx;
                        return true;
                    }
                }
            }

            // there is no clients with Exercise task
            if (currentTrainingClientIdx < 0)
            {
                // With no free client, the first client found training is picked, or -1 if none.
                currentTrainingClientIdx = firstAvailableButInProgress;
            }
            return currentTrainingClientIdx >= 0;
        }

        public bool IsTrainingClient(int id)
        {
            // Empty slots store InvalidId in clientIds, so that id must not count as a match.
            if (PersonData.InvalidId == id)
            {
                return false;
            }
            return data.clientIds.Contains(id);
        }

        public bool IsTrainingClient(Person person)
        {
            return data.clientIds.Contains(person.id);
        }

        public void SetClientsFollow(bool enabled, MovementSettings movementSettings = null)
        {
            // Disabling follow passes InvalidId as the person to follow.
            int followPersonId = enabled ? id : PersonData.InvalidId;

            // train ALL clients (those who are already at the machines too)
            foreach (var client in clients_)
            {
                if (client.assigned)
                {
                    client.client.Follow(followPersonId, movementSettings);
                }
            }
        }

        /// <summary>
        /// In some situation, trainer may encounter a problem: clients can't train, because he can't perform initial task.
        /// We need to notify clients that trainer is refused
        /// </summary>
        public void FailedToTrainAnyClient()
        {
            // Only refuses when some slot is InProgress; entering Refused subscribes to equipment
            // changes, which later bring the trainer back.
            if (clients.Any(c => c.state == TrainerClientType.InProgress))
            {
                ChangeState(PersonState.Refused);
            }
        }
        #endregion

        #region Delegates

        void OnEquipmentStateChangedEvent(Equipment equipment, EquipmentState oldState, EquipmentState newState)
        {
            // Reacts only when equipment turns Idle and usable, the trainer can take a task, and
            // some assigned, unfinished client can use that equipment.
            if (newState == EquipmentState.Idle &&
                equipment.isUsable &&
                canSetTask &&
                clients.Any(c => c.assigned && !c.completed && c.client.CanUseEquipment(equipment)))
            {
                // We need state change, because ResetState is protected by state != Idle
                ChangeState(PersonState.Idle);
            }
        }

        #endregion

        void TryToStartWork()
        {
            // Switching to Idle goes through OnStateChanged, which calls this method again once
            // the game has started and then reaches the branch below.
            if (state != PersonState.Idle)
            {
                ChangeState(PersonState.Idle);
            }
            // vary that we can assign task to the trainer and he has at least 1 client non-completed
            else if (FindTask<TaskTrainerWork>(true) == null && canSetTask && SelectNextTrainingClient())
            {
                SetTask(new TaskTrainerWork());
            }
        }

        bool CanLevelUp()
        {
            int curLevel = level;
            // Same level computation as LevelUp, without changing any state.
            int nextLevel = expLevels.GetLevelByTable(data.experience);
            if (nextLevel == -1)
            {
                nextLevel = expLevels.levelUpsData.Length;
            }
            return nextLevel > curLevel;
        }

        int GetCoinsBonus()
        {
            var levelsData = DataTables.instance.trainerLevels;
            // Table rows are indexed by level - 1, so level 1 reads row 0; an out-of-range level
            // logs an error and gives 0.
            int curLevel = level - 1;
            if (curLevel >= 0 && curLevel < levelsData.Length)
            {
                return levelsData[curLevel].coinsBonus;
            }
            else
            {
                Debug.LogError($"GetCoinsBonus wrong level index {curLevel}");
                return 0;
            }
        }

        TrainingClientLogic GetFirstFreeSlot()
        {
            // Picks the first Empty slot in slot order; Locked slots are skipped.
            return clients.FirstOrDefault(x => x.state == TrainerClientType.Empty);
        }

        int GetUnlockLevelForClientSlot(int idx)
        {
            var levelsData = DataTables.instance.trainerLevels;
            // A slot unlocks at the first level whose client count exceeds its index; with counts
            // 1, 1, 2, slot 1 unlocks at level 3, and 1 is returned if no level has enough.
            for (var i = 0; i < levelsData.Length; i++)
            {
                var lvl = levelsData[i];
                if (lvl.clients > idx)
                {
                    return i + 1;
                }
            }
            return 1;
        }

        bool IsObjectiveLocked(int idx)
        {
            // With a limit of 2, slots 0 and 1 are open and slot 2 is locked.
            return idx + 1 > GetMaxClients();
        }

        /// <summary>
        /// Get maximum available clients for current level
        /// </summary>
        /// <returns>The maximum clients.</returns>
        int GetMaxClients()
        {
            var levelsData = DataTables.instance.trainerLevels;

            // level - 1 ... because we need to know settings from prev level;
            // else return maxLevel settings.
            int curLevel = level - 1;
            // Levels past the end of the table use the last row's client count.
            if (curLevel < levelsData.Length)
            {
                var data = levelsData[curLevel];
                return data.clients;
            }
            else
            {
                var maxLevelData = levelsData[levelsData.Length - 1];
                return maxLevelData.clients;
            }
        }

        void SetupClients()
        {
            // The slot count follows the stored clientIds array, not the level's limit; slots
            // above the limit report Locked through IsObjectiveLocked.
            clients_ = new TrainingClientLogic[data.clientIds.Length];
            for (int i = 0; i < clients_.Length; i++)
            {
                Person client = null;
                int clientId = data.clientIds[i];
                if (clientId != PersonData.InvalidId)
                {
                    personManager.persons.TryGetValue(clientId, out client);
                }

                // A stored client is kept only if it still exists, isn't Sentenced or Leaving, and
                // is in the trainer's room; otherwise the slot is emptied and its id cleared.
                if (client != null && client.state != PersonState.Sentenced && client.state != PersonState.Leaving && client.roomName == roomName)
                {
                    // IsObjectiveLocked is passed as a delegate, so a slot's lock state follows
                    // the trainer's current level each time it is read.
                    clients_[i] = new TrainingClientLogic(data, i, client as PersonTrainerClient, IsObjectiveLocked, GetUnlockLevelForClientSlot(i));
                }
                else
                {
                    clients_[i] = new TrainingClientLogic(data, i, null, IsObjectiveLocked, GetUnlockLevelForClientSlot(i));
                    data.clientIds[i] = PersonData.InvalidId;
                }
            }
        }

        string GetExpText()
        {
            string result;
            if (canLevelUp)
            {
                // While a level-up is pending, the display shows the threshold over itself,
                // matching the full progress bar from GetExpProgress.
                string expStr = expLevels.GetExpThreshold(level).ToString(); // set the same for both numbers
                result = expStr + "/" + expStr;
            }
            else
            {
                result = expLevels.GetExpRatioStr(data.experience, level);
            }

            return result;
        }

        float GetExpProgress()
        {
            float result;
            if (canLevelUp)
            {
                result = 1;
            }
            else
            {
                result = expLevels.GetExpRatio(data.experience, level);
            }
            return result;
        }

        /// <summary>
        /// Remove empty slots of clientsMax, if they exists (see GetMaxClients).
        /// </summary>
        void ReorderClientsInSlots()
        {
            // Each free slot pulls in the client just after it, and the forward pass carries the
            // gap onward; [A, _, B, C] becomes [A, B, _, C] and then [A, B, C, _], with clientIds
            // updated through the slot setter.
            for (var i = 0; i < clients_.Length; i++)
            {
                var client = clients_[i];
                if (!client.assigned)
                {
                    // A selection pointing at the freed slot is cleared; one pointing at the next
                    // slot is moved down with the client that shifts into it.
                    if (currentTrainingClientIdx == i)
                    {
                        // reorder slots, pointed to by currentTrainingClientIdx
                        currentTrainingClientIdx = -1;
                    }
                    // move continuous free slots to the end
                    if (i + 1 < clients_.Length)
                    {
                        if (currentTrainingClientIdx == i + 1)// reorder slots, pointed to by currentTrainingClientIdx
                        {
                            currentTrainingClientIdx--;
                        }
                        if (clients_[i + 1].assigned)
                        {
                            clients_[i].client = clients_[i + 1].client;
                            clients_[i + 1].client = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Text and icon for the UI describing what the next level unlocks.
        /// </summary>
        public class TrainerUnlockInfo
        {
            public string text;
            public Sprite sprite;
        }

        TrainerUnlockInfo GetNextUnlock()
        {
            var tables = DataTables.instance.trainerLevels;
            var unlockInfo = new TrainerUnlockInfo();
            // Below the top level, unlocks are checked in order: a higher client limit, then a
            // larger coin bonus, then equipment that requires the next level.
            if (level < tables.Length)
            {
                // Row level - 1 holds the current level's settings and row level the next one's.
                var currentLevelInfo = tables[level - 1];
                var nextLevelInfo = tables[level];

                if (currentLevelInfo.clients < nextLevelInfo.clients)
                {
                    unlockInfo.sprite = GUICollections.instance.commonIcons.array[6];
                    unlockInfo.text = $"{Loc.Get(NEW_CLIENT_TXT)} {nextLevelInfo.clients}";
                }
                else if (currentLevelInfo.coinsBonus < nextLevelInfo.coinsBonus)
                {
                    unlockInfo.sprite = GUICollections.instance.rankAchievementIconList.items[2].sprite;
                    unlockInfo.text = $"{Loc.Get(NEW_COINS_BONUS_TXT)} {nextLevelInfo.coinsBonus}";
                }
                else
                {
                    // Takes all estate types whose trainer level requirement is exactly the next
                    // level and shows only the first.
                    var unlockEquipments =
                        (from o
                         in DataTables.instance.estateTypes
                         select o.Value
                         into o
                         where o.trainerLevelRequirement == level + 1
                         select o).ToList();
                    if (unlockEquipments.Count > 0)
                    {
                        var eq = unlockEquipments.First();
                        unlockInfo.sprite = GUICollections.instance.rankAchievementIconList.items[1].sprite;
                        unlockInfo.text = $"{Loc.Get(NEW_EQUIPMENT_TXT)} {Loc.Get(eq.locNameId)}";
                    }
                    else
                    {
                        // With no change found, the text is left unlocalized and no sprite is set.
                        unlockInfo.text = "TrainerMaxLevel";
                    }
                }

            }
            else
            {
                // At or above the table length the trainer is at max level, so a fixed icon and
                // text are shown.
                unlockInfo.sprite = GUICollections.instance.rankAchievementIconList.items[1].sprite;
                unlockInfo.text = Loc.Get("TrainerMaxLevelReached");
            }
            return unlockInfo;
        }
    }
}
