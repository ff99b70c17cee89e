/*
 * Runs a gym trainer that holds a fixed row of client slots, gains experience and levels up, and
 * drives a work task over its assigned clients. Slots are rebuilt from the saved client ids by
 * SetupClients. AssignClient turns a visitor into a trainer client in the first empty slot.
 * UnassignClient clears a slot and shifts later clients down. State changes feed back into
 * TryToStartWork: entering Idle tries to start a TaskTrainerWork on the client chosen by
 * SelectNextTrainingClient. Refused subscribes to equipment events until an idle, usable machine
 * lets the trainer return to Idle. Level data comes from DataTables trainerLevels, indexed by
 * level minus one. Experience changes are written back into the saved data through the ExpLevel
 * Updated event.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using Debug = GalraLio.Debug;

#pragma warning disable 649

namespace GalraLio.MyGym.Logic.Persons
{
    public class PersonTrainer : Person, IPersonTrainerInfo
    {

        [Inject]
        public IAnalytics Analytics { get; set; }

        /// <summary>
        /// Hides the base data with the trainer-specific type. The cast relies on construction
        /// always receiving PersonTrainerData.
        /// </summary>
        protected new PersonTrainerData data => (PersonTrainerData) base.data;


        public int level => expLevel.Level;


        /// <summary>
        /// The player can direct the trainer only while a new task could be set.
        /// </summary>
        public override bool isPlayerControllable => CanSetTask;


        public override bool canBeTrainedByPlayer => false;


        /// <summary>
        /// A task can be set only in Idle, ExerciseComplete or Refused, and only when there is no
        /// current task or the current task is interruptable.
        /// </summary>
        public override bool CanSetTask => (data.state == PersonState.Idle ||
                                            data.state == PersonState.ExerciseComplete ||
                                            data.state == PersonState.Refused) &&
                                           (task == null || task.Interruptable);


        /// <summary>
        /// Idle routines run only while the trainer is waiting (Idle or InQueue) and no client is
        /// currently selected for training.
        /// </summary>
        public override bool CanPerformIdleRoutines => (state == PersonState.Idle || state == PersonState.InQueue) &&
                                                       currentTrainingClientIdx < 0;


        /// <summary>
        /// Combined with CanSetTask, this is true only in ExerciseComplete or Refused. Idle and
        /// InQueue are excluded explicitly.
        /// </summary>
        public override bool useExtendedIdleAnimation => state != PersonState.InQueue &&
                                                         state != PersonState.Idle &&
                                                         CanSetTask;


        /// <summary>
        /// Returns the larger value, 15, only while the selected client's slot is InProgress;
        /// otherwise it returns 11.
        /// </summary>
        public override int stoppedAvoidanceDelta =>
            currentTrainingClient != null &&
            currentTrainingClient.state == TrainerClientType.InProgress
                ? 15
                : 11;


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
            get { return GetFirstFreeSlot() != null; }
        }


        /// <summary>
        /// Comes from the per-trainer ExpLevel, not from the private CanLevelUp method below.
        /// </summary>
        public bool canLevelUp => expLevel.CanLevelUp;

        public TrainingClientLogic[] clients
        {
            get { return clients_; }
        }


        public int coinsBonus
        {
            get { return GetCoinsBonus(); }
        }

        public PersonTrainer.TrainerUnlockInfo nextUnlock
        {
            get { return GetNextUnlock(); }
        }

        public override bool isSelectable
        {
            // A Refused trainer stays selectable even when the base rule would not allow it.
            get { return base.isSelectable || state == PersonState.Refused; }
        }

        /// <summary>
        /// A negative index means no client is selected, and the property then returns null.
        /// </summary>
        public TrainingClientLogic currentTrainingClient => currentTrainingClientIdx >= 0
            ? clients_[currentTrainingClientIdx]
            : null;

        private static readonly string trainerSpawnRoomZoneName = "trainer_spawn";

        private static readonly string trainerDespawnRoomZoneName = "trainer_despawn";

        private static readonly string trainerLobbyRoomZoneName = "trainer_lobby";

        /// <summary>
        /// Trainers idle anywhere in their room, not in a named zone.
        /// </summary>
        private static readonly string trainerWorkZoneName = RoomZone.wholeRoom;

        public PersonTrainer(PersonTrainerData personData)
            : base(personData)
        {
            // Builds the experience thresholds from the exp column of each trainer level row.
            var ranks = DataTables.instance.trainerLevels;
            var expLevelsArray = ranks.Select(x => x.exp).ToArray();
            // The static table is shared by all trainers and is built only by the first instance
            // constructed.
            if (expLevels == null)
                expLevels = new ExperienceLevels(expLevelsArray);
            // Restores experience, fractional experience, level and manual level from the saved
            // data, so a loaded trainer continues where it stopped.
            expLevel = new ExpLevel(personData.experience,
                personData.expFract,
                personData.level,
                expLevelsArray,
                false,
                personData.manualLevel);

            expLevel.LeveledUp += ExpLevelOnLeveledUp;
            expLevel.Updated += ExpLevelOnUpdated;
        }

        /// <summary>
        /// Copies every experience value back into the saved data after each change, so the next
        /// save reflects it.
        /// </summary>
        private void ExpLevelOnUpdated()
        {
            (data.experience, data.expFract, data.level, data.manualLevel) = expLevel.GetAllWithManual();
        }


        /// <summary>
        /// On level up, the trainer drops interruptible tasks, cheers, broadcasts the new level,
        /// logs an analytics event, and then tries to resume work with its new level.
        /// </summary>
        private void ExpLevelOnLeveledUp(int newLevel)
        {
            if (CanSetTask)
            {
                ResetTasks();
            }

            PlayEmoteAnimationEvent.Send(this, AnimationSocial.Cheer, 1, true, null);
            CharacterLevelUpEvent.Send(this, newLevel);

            Analytics.GameEvent("Trainer_level_up", new GameEventParam("TrainerId", data.id),
                new GameEventParam("TrainerLevel", newLevel),
                new GameEventParam("PlayerLevel", PlayerProfile.level));

            TryToStartWork();
        }


        [UsedImplicitly]
        public new static Person Instantiate(PersonData personData, bool strict)
        {
            if (personData.GetType() == typeof(PersonTrainerData))
            {
                var playerData = personData as PersonTrainerData;
                return new PersonTrainer(playerData);
            }

            return null;
        }


        /// <summary>
        /// SetupClients must run before anything that can reach TryToStartWork, because client
        /// selection indexes clients_.
        /// </summary>
        public override void OnPostCreate(EntranceMode entranceMode)
        {
            SetupClients();
            SetTask(new TaskIdle());
            base.OnPostCreate(entranceMode);
        }

        public override void OnLoaded()
        {
            SetupClients();
            // A trainer saved as Refused subscribes first and then switches to Idle. The
            // subscription gives a match for the removal that OnStateChanged performs when
            // oldState is Refused.
            if (state == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event += OnEquipmentStateChangedEvent;
                ChangeState(PersonState.Idle);
            }

            SetTask(new TaskIdle());
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            // After loading, assigned clients whose unclaimed quest needs a higher trainer level
            // than the current one are kicked, and then work is attempted. For example, a level 2
            // trainer with a client whose quest needs level 3 kicks that client.
            var assignedClients = clients.Where(c => c.assigned).Select(c => c.client).ToArray();
            foreach (var client in assignedClients)
            {
                if (client.visitorQuest != null && !client.visitorQuest.Claimed
                                                && client.visitorQuest.TrainerLevel > level)
                {
                    Debug.LogWarningFormat(
                        "Assigned client ({0}) has level requirement ({1}) higher than our level ({2}), trying to kick it!",
                        client.id, client.visitorQuest.TrainerLevel, level);
                    client.KickRequest();
                }
            }

            TryToStartWork();
        }

        public override PersonData Destroy(bool gameEnd = false)
        {
            // The equipment handler is subscribed only while the trainer is Refused, so it is
            // removed only in that state.
            if (state == PersonState.Refused) EquipmentStateChangedEvent.Event -= OnEquipmentStateChangedEvent;
            return base.Destroy(gameEnd);
        }


        /// <summary>
        /// Trainers cannot be kicked, and they never use equipment themselves: these overrides
        /// always refuse.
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
            TimeSpan? customDuration = null, MovementSettings customMovementSettings = null)
        {
            return false;
        }

        /// <summary>
        /// Subscriptions follow the Refused state. Leaving Refused unsubscribes and entering
        /// Refused subscribes, so at most one subscription is live.
        /// </summary>
        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            if (oldState == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event -= OnEquipmentStateChangedEvent;
            }

            // Any state other than Idle deselects the trainer.
            if (newState != PersonState.Idle)
            {
                PersonManager.DeselectCharacterIfSelectedRequest(id);
            }

            if (newState == PersonState.Idle)
            {
                // Work is attempted only once the game has started.
                if (Game.HasStarted) TryToStartWork();
            }
            else if (newState == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event += OnEquipmentStateChangedEvent;
            }
        }

        /// <summary>
        /// Zero or negative amounts are ignored. The event reports the amount added, not the new
        /// total.
        /// </summary>
        public void AddExp(int exp)
        {
            if (exp <= 0)
            {
                return;
            }

            expLevel.AddExp(exp, true);
            CharacterExperienceUpdatedEvent.Send(this, exp);
        }


        public void LevelUp()
        {
            if (!canLevelUp)
            {
                return;
            }

            expLevel.LevelUpManually();
        }


        /// <summary>
        /// Requires the exact PersonVisitor type, so subclasses are rejected. The visitor must
        /// accept a task and hold a quest whose trainer level requirement is at or below this
        /// trainer's level.
        /// </summary>
        public bool CanAssignVisitor(PersonVisitor visitor)

        {
            return visitor != null && visitor.GetType() == typeof(PersonVisitor) &&
                   visitor.CanSetTask &&
                   visitor.visitorQuest != null && visitor.visitorQuest.TrainerLevel <= level;
        }

        /// <summary>
        /// Converts an eligible visitor into a trainer client, places it in the first empty slot,
        /// tries to start work and saves in this frame. The result is null when the person is not
        /// an assignable visitor or when no slot is free.
        /// </summary>
        public PersonTrainerClient AssignClient(Person client)
        {
            if (client is PersonVisitor visitor && CanAssignVisitor(visitor))
            {
                var trainingClient = GetFirstFreeSlot();
                if (trainingClient != null)
                {
                    var personClient = PersonManager.BecameTrainerClient(visitor, client.roomType);
                    // After the conversion, the original visitor reference no longer stands for
                    // the client, so only personClient is used afterwards.
                    visitor = null; //can not use any more
                    trainingClient.client = personClient;
                    TryToStartWork();
                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    return personClient;
                }

                Debug.LogError("Cannot assign client: no free slots.");
            }
            else
            {
                Debug.LogWarningFormat("Client is not a visitor or in wrong state. Type: {0}, state: {1}.",
                    client.GetType().Name,
                    client.state);
            }

            return null;
        }

        /// <summary>
        /// The trainer returns to Idle even if the client is not found. A match clears the slot,
        /// compacts the remaining clients, saves, and returns true.
        /// </summary>
        public bool UnassignClient(PersonTrainerClient client)
        {
            ChangeState(PersonState.Idle);
            foreach (var trainingClient in clients_)
            {
                if (trainingClient.client != null && trainingClient.client == client)
                {
                    trainingClient.client = null;
                    ReorderClientsInSlots();
                    SaveRequested.Dispatch(SaveType.OnThisFrame);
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
        /// Searches the slots round-robin, starting just after the current client and wrapping
        /// around. For example, with 3 slots and current index 0, the order is 1, 2, 0. An
        /// InProgress client that can take a task and has an incomplete quest is chosen at once.
        /// The first InProgress client that is already training is kept only as a fallback.
        /// </summary>
        public bool SelectNextTrainingClient()
        {
            var beginIdx = currentTrainingClientIdx + 1;
            currentTrainingClientIdx = -1;
            var trainingPostponedClientIdx = -1;
            for (var i = 0; i < clients_.Length; ++i)
            {
                var iClient = (i + beginIdx) % clients_.Length;
                var client = clients_[iClient];
                if (client.state == TrainerClientType.InProgress)
                {
                    var personTrainerClient = client.client;
                    if (personTrainerClient.isTraining && trainingPostponedClientIdx < 0)
                    {
                        trainingPostponedClientIdx = iClient;
                    }
                    else if (personTrainerClient.CanSetTask && personTrainerClient.visitorQuest != null &&
                             !personTrainerClient.visitorQuest.Completed)
                    {
                        currentTrainingClientIdx = iClient;
                        return true;
                    }
                }
            }

            // If no client was free, the trainer falls back to the postponed training client. If
            // there is none, the index stays at -1.
            if (currentTrainingClientIdx < 0)
            {
                currentTrainingClientIdx = trainingPostponedClientIdx;
            }

            return currentTrainingClientIdx >= 0;
        }

        public bool IsTrainingClient(int id)
        {
            // Empty slots store InvalidId in clientIds, so that id must never count as a client.
            if (PersonData.InvalidId == id) return false;
            return data.clientIds.Contains(id);
        }


        public bool IsTrainingClient(Person person)
        {
            return data.clientIds.Contains(person.id);
        }

        public void SetClientsFollow(bool enabled, MovementSettings movementSettings = null)
        {
            // Enabled clients follow this trainer's id. Disabled clients get InvalidId instead.
            var followedId = enabled ? id : PersonData.InvalidId;
            foreach (var client in clients_)
            {
                if (client.assigned)
                {
                    client.client.Follow(followedId, movementSettings);
                }
            }
        }

        public void FailedToTrainAnyClient()
        {
            // The trainer becomes Refused only if at least one slot has a client in progress.
            if (clients.Any(c => c.state == TrainerClientType.InProgress))
                ChangeState(PersonState.Refused);
        }

        private void OnEquipmentStateChangedEvent(Equipment equipment, EquipmentState oldState, EquipmentState newState)
        {
            // The trainer returns to Idle, which restarts work through OnStateChanged, once a
            // machine becomes Idle and usable while the trainer can take a task and any assigned,
            // unfinished client can use that machine.
            if (newState == EquipmentState.Idle && equipment.isUsable && CanSetTask &&
                clients.Any(c => c.assigned && !c.completed && c.client.CanUseEquipment(equipment)))
            {
                ChangeState(PersonState.Idle);
            }
        }

        private void TryToStartWork()
        {
            // When the trainer is not Idle, it only switches to Idle. The Idle branch of
            // OnStateChanged then calls this method again, after the game has started.
            if (state != PersonState.Idle)
            {
                ChangeState(PersonState.Idle);
                return;
            }

            // A new work task starts only if none exists yet, the trainer can take a task, and a
            // client was selected.
            if (FindTask<TaskTrainerWork>(true) == null && CanSetTask && SelectNextTrainingClient())
            {
                SetTask(new TaskTrainerWork());
            }
        }

        private bool CanLevelUp()
        {
            var curLevel = level;

            var newLevel = expLevels.GetLevelByTable(data.experience);

            if (newLevel == -1)
            {
                newLevel = expLevels.levelUpsData.Length;
            }

            return newLevel > curLevel;
        }

        private int GetCoinsBonus()
        {
            var levels = DataTables.instance.trainerLevels;
            // The level table is indexed from zero, so level 1 reads row 0. An out-of-range level
            // logs an error and gives a bonus of 0.
            var index = level - 1;
            if (index >= 0 && index < levels.Length)
            {
                return levels[index].coinsBonus;
            }

            Debug.LogError("GetCoinsBonus wrong level index " + index);
            return 0;
        }

        private TrainingClientLogic GetFirstFreeSlot()
        {
            return clients_.FirstOrDefault(x => x.state == TrainerClientType.Empty);
        }

        /// <summary>
        /// Returns the first level whose client count exceeds the slot index. For example, with
        /// client counts 1, 1, 2, 3, slot 2 unlocks at level 4. If no level qualifies, it returns
        /// 1.
        /// </summary>
        private int GetUnlockLevelForClientSlot(int idx)
        {
            var levels = DataTables.instance.trainerLevels;
            for (var i = 0; i < levels.Length; ++i)
            {
                var level = levels[i];
                if (level.clients > idx)
                    return i + 1;
            }

            return 1;
        }

        private bool IsObjectiveLocked(int idx)
        {
            // Slot idx is locked when it lies beyond the current maximum. With a maximum of 2,
            // slots 0 and 1 are open and slot 2 is locked.
            return idx + 1 > GetMaxClients();
        }

        private int GetMaxClients()
        {
            var levels = DataTables.instance.trainerLevels;
            var index = level - 1;
            // A level past the end of the table uses the client count of the last row.
            if (index < levels.Length)
            {
                return levels[index].clients;
            }

            return levels[levels.Length - 1].clients;
        }

        private void SetupClients()
        {
            // Slots are rebuilt from the saved ids, one slot per id.
            clients_ = new TrainingClientLogic[data.clientIds.Length];
            for (var i = 0; i < clients_.Length; i++)
            {
                Person person = null;
                var clientId = data.clientIds[i];
                if (clientId != PersonData.InvalidId) PersonManager.persons.TryGetValue(clientId, out person);
                // A saved client is kept only if it still exists, is neither Sentenced nor
                // Leaving, and is in the same room. Otherwise the slot is empty and its saved id
                // is reset to InvalidId.
                if (person != null && person.state != PersonState.Sentenced && person.state != PersonState.Leaving &&
                    person.roomName == roomName)
                {
                    clients_[i] = new TrainingClientLogic(data, i, person as PersonTrainerClient, IsObjectiveLocked,
                        GetUnlockLevelForClientSlot(i));
                }
                else
                {
                    clients_[i] = new TrainingClientLogic(data, i, null, IsObjectiveLocked,
                        GetUnlockLevelForClientSlot(i));
                    data.clientIds[i] = PersonData.InvalidId;
                }
            }
        }

        private string GetExpText()
        {
            return canLevelUp
                ? expLevels.GetExpThreshold(level) + "/" + expLevels.GetExpThreshold(level)
                : expLevels.GetExpRatioStr(data.experience, level);
        }

        private float GetExpProgress()
        {
            // When the trainer is ready to level up, the bar shows as full.
            return canLevelUp ? 1.0f : (float) expLevels.GetExpRatio(data.experience, level);
        }

        /// <summary>
        /// Moves each assigned client down into an empty slot before it, one step per index, so
        /// clients end up packed from slot 0. For example, A, empty, B, C becomes A, B, C, empty.
        /// The current index moves down with the client it points to, and is cleared if it pointed
        /// at the empty slot.
        /// </summary>
        private void ReorderClientsInSlots()
        {
            for (var clientIdx = 0; clientIdx < clients_.Length; ++clientIdx)
            {
                if (!clients_[clientIdx].assigned)
                {
                    if (currentTrainingClientIdx == clientIdx) currentTrainingClientIdx = -1;

                    if (clientIdx + 1 < clients_.Length)
                    {
                        if (currentTrainingClientIdx == clientIdx + 1) currentTrainingClientIdx--;

                        if (clients_[clientIdx + 1].assigned)
                        {
                            clients_[clientIdx].client = clients_[clientIdx + 1].client;
                            clients_[clientIdx + 1].client = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Describes what the next level brings. The checks run in priority order: more client
        /// slots, then a higher coin bonus, then equipment that requires exactly the next level. At
        /// max level, a dedicated icon and text are returned instead.
        /// </summary>
        private PersonTrainer.TrainerUnlockInfo GetNextUnlock()
        {
            var trainerLevels = DataTables.instance.trainerLevels;
            var unlockInfoData = new PersonTrainer.TrainerUnlockInfo();
            if (level >= trainerLevels.Length)
            {
                unlockInfoData.sprite = SingletonResource<GUICollections>.instance.rankAchievementIconList.items[1]
                    .sprite;
                unlockInfoData.text = Loc.Get("TrainerMaxLevelReached");
                return unlockInfoData;
            }

            // For level 3, the current row is index 2 and the next row is index 3.
            var currentLevelInfo = trainerLevels[level - 1];
            var nextLevelInfo = trainerLevels[level];
            if (currentLevelInfo.clients < nextLevelInfo.clients)
            {
                unlockInfoData.sprite = SingletonResource<GUICollections>.instance.commonIcons.array[6];
                unlockInfoData.text = Loc.Get("TrainerNewMaxClients") + " " + nextLevelInfo.clients;
            }
            else if (currentLevelInfo.coinsBonus < nextLevelInfo.coinsBonus)
            {
                unlockInfoData.sprite = SingletonResource<GUICollections>.instance.rankAchievementIconList.items[2]
                    .sprite;
                unlockInfoData.text = string.Format("{0} {1}%", Loc.Get("TrainerNewCoinsBonus"), nextLevelInfo.coinsBonus);
            }
            else
            {
                var estateTypes = DataTables.instance.estateTypes;
                var unlockEquipments = estateTypes.Select(o => o.Value)
                    .Where(o => o.trainerLevelRequirement == level + 1).ToList();
                if (unlockEquipments.Count > 0)
                {
                    var estateType = unlockEquipments.First();
                    unlockInfoData.sprite =
                        Resources.Load<Sprite>(string.Format("Content/Equipments/{0}", estateType.locNameId));
                    unlockInfoData.text = Loc.Get("TrainerNewEquipment") + " " + Loc.Get(estateType.locNameId);
                }
                else
                {
                    // In this branch no sprite is set, and the text is the raw string rather than
                    // a localized one.
                    unlockInfoData.text = "TrainerMaxLevel";
                }
            }

            return unlockInfoData;
        }

        /// <summary>
        /// Text and icon shown to describe the next unlock.
        /// </summary>
        public class TrainerUnlockInfo
        {
            public string text;
            public Sprite sprite;
        }

        #region fields

#pragma warning disable 169
        /// <summary>
        /// Shared threshold table used for experience text, progress and level lookup across all
        /// trainers.
        /// </summary>
        private static ExperienceLevels expLevels;
        private readonly ExpLevel expLevel;
        private TrainingClientLogic[] clients_;
        /// <summary>
        /// Index into clients_ of the selected client. -1 means none.
        /// </summary>
        private int currentTrainingClientIdx = -1;

#pragma warning restore 169

        #endregion
    }    
}
