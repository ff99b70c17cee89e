/*
 * A gym trainer character that refuses to exercise, gains experience to level up, and trains
 * visitors held in a fixed array of client slots. SetupClients rebuilds the slots from the saved
 * client ids on creation and on load, and the trainer's level decides how many of those slots are
 * unlocked. AssignClient turns a visitor into a trainer client in the first empty slot, and
 * UnassignClient empties a slot and shifts later clients down. currentTrainingClientIdx marks the
 * slot being trained; whenever the trainer turns idle or gains a client, the next trainable slot
 * is chosen round-robin and a TaskTrainerWork is started. Assigning or removing a client schedules
 * a save on the same frame.
 */
using System;
using System.Linq;

using UnityEngine;

using Core;
using Core.App;
using Core.EventSystem;
using Core.UI;

using Logic.Persons;
using Logic.Persons.Events;
using Logic.Persons.Tasks;
using Logic.Serialization;
using Logic.Tasks;
using Logic.Trainers;

using Data;
using Data.Estate;
using Data.Exercises;
using Data.Person;
using Data.Person.Info;
using Data.PlayerProfile;
using Data.Room;
using Logic.Estate;

namespace Logic.Persons
{
    public class PersonTrainer : Person, IPersonTrainerInfo
    {
        private static readonly string trainerSpawnRoomZoneName = "trainer_spawn";
        private static readonly string trainerDespawnRoomZoneName = "trainer_despawn";
        private static readonly string trainerLobbyRoomZoneName = "trainer_lobby";
        private static readonly string trainerWorkZoneName = CharacterDestination.wholeRoom;

        public PersonTrainer(IPersonManager personManager, PersonTrainerData personData) :
            base(personManager, personData)
        {
            // expLevels is static, so the first trainer built fills it from the exp column of
            // trainerLevels and every later trainer reuses it.
            if (expLevels == null)
            {
                var levelUpTable = DataTables.instance.trainerLevels;
                var levelDatas   = levelUpTable.Select(x => x.exp).ToArray();
                expLevels = new ExperienceLevels(levelDatas);
            }
        }

        public new PersonTrainerData data
        {
            get { return (PersonTrainerData) base.data; }
        }

        public override bool usesPortraits { get { return true; } }
        public override string spawnRoomZoneName { get { return trainerSpawnRoomZoneName; } }
        public override string despawnRoomZoneName { get { return trainerDespawnRoomZoneName; } }
        public override string lobbyRoomZoneName { get { return trainerLobbyRoomZoneName; } }
        public override string idleZoneName { get { return trainerWorkZoneName; } }
        public new string expTxt { get { return expLevels.GetExpRatioStr(data.experience, level); } }
        public new float expProgress { get { return expLevels.GetExpRatio(data.experience, level); } }
        public int clientsMax { get { return GetMaxClients(); } }
        public bool canAssign { get { return GetFirstFreeSlot() != null; } }
        public new bool canLevelUp { get { return CanLevelUp(); } }
        public TrainingClientLogic[] clients { get { return clients_; } }

        public TrainingClientLogic currentTrainingClient
        {
            // An index of -1 means no client is selected, so this returns null.
            get { return currentTrainingClientIdx < 0 ? null : clients_[currentTrainingClientIdx]; }
        }

        public static Person Instantiate(IPersonManager personManager, PersonData personData, bool strict)
        {
            // Only an exact PersonTrainerData type matches; any other type, including a subclass,
            // yields null.
            if (personData.GetType() == typeof (PersonTrainerData))
            {
                var td = personData as PersonTrainerData;
                return new PersonTrainer(personManager, td);
            }

            return null;
        }

        public override void OnPostCreate(EntranceMode entranceMode)
        {
            // Slots must exist before any task runs, since trainer tasks and
            // SelectNextTrainingClient read clients_.
            SetupClients();
            SetTask(new TaskIdle(this, idleZoneName));
            base.OnPostCreate(entranceMode);
        }

        public override void OnLoaded()
        {
            SetupClients();
            SetTask(new TaskIdle(this, idleZoneName));

            // The idle task is set first and replaced by work only if a loaded client is in
            // progress and can take a task.
            if (SelectNextTrainingClient())
            {
                SetTask(new TaskTrainerWork(this));
            }
        }

        /// <summary>
        /// Trainer's purpose is not exercising, but training other people, so characters with "gym" task must not use
        /// his equipment if he is in the gym.
        /// </summary>
        public override bool CanUseEquipment(Equipment equipment, int tier)
        {
            return false;
        }

        /// <summary>
        /// Trainer's purpose is not exercising, but training other people, so characters with "gym" task must not use
        /// his equipment if he is in the gym.
        /// </summary>
        public override bool TryToUseEquipment(Equipment equipment, Exercise exercise, TimeSpan? customDuration = null)
        {
            // The refusal event is only raised while the trainer can accept a new task; the result
            // is false either way.
            if (canSetTask)
            {
                StaticEvent<CharacterRefusedExerciseEvent.Delegate, Person, Equipment, Exercise>
                    .Send(this, equipment, exercise);
            }

            return false;
        }

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            // Leaving idle deselects the trainer in the person manager.
            if (newState != PersonState.Idle)
            {
                personManager.DeselectCharacterIfSelectedRequest(id);
            }
            if (newState == PersonState.Idle)
            {
                // Each return to idle looks for the next client, so training keeps cycling through
                // in-progress clients.
                if (SelectNextTrainingClient())
                {
                    SetTask(new TaskTrainerWork(this));
                }
            }
        }

        public void AddExp(int exp)
        {
            // Zero or negative amounts are ignored, so experience never decreases here.
            if (exp > 0)
            {
                data.experience += exp;
            }
        }

        private bool CanLevelUp()
        {
            var pastLevel = data.level;
            var currLevel = expLevels.GetLevelByTable(data.experience);
            // A -1 result is replaced by the table length, so it counts as the highest level; with
            // 5 rows, -1 becomes level 5.
            if (currLevel == -1) currLevel = expLevels.levelUpsData.Length;
            return currLevel > pastLevel;
        }

        public void LevelUp()
        {
            var pastLevel = data.level;
            var currLevel = expLevels.GetLevelByTable(data.experience);
            if (currLevel == -1) currLevel = expLevels.levelUpsData.Length;
            // The level jumps straight to the computed value, so enough experience can skip
            // several levels at once.
            if (currLevel > pastLevel)
                data.level = currLevel;
            else
                Debug.LogError("PersonTrainer : can't level up");
        }

        public bool AssignClient(Person client)
        {
            if (client is PersonVisitor && client.canSetTask)
            {
                var clientSlot = GetFirstFreeSlot();
                if (clientSlot != null)
                {
                    // The visitor is converted into a PersonTrainerClient in its current room.
                    var trainerClient = personManager.BecameTrainerClient(client as PersonVisitor, client.roomName);
                    // The visitor is replaced by the PersonTrainerClient returned from
                    // BecameTrainerClient, so the old reference is dropped and only trainerClient is used
                    // from here on.
                    client = null;
                    trainerClient.trainer = this;

                    clientSlot.client = trainerClient;

                    // Work starts if the current client is in progress, or another one can be
                    // selected, and the trainer can take a task and has no TaskTrainerWork yet.
                    if ((!(currentTrainingClient == null || currentTrainingClient.state !=
                           TrainerClientType.InProgress) ||
                         SelectNextTrainingClient()) &&
                        canSetTask &&
                        FindTask<TaskTrainerWork>(true) == null)
                    {
                        SetTask(new TaskTrainerWork(this));
                    }

                    personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

                    return true;
                }
                else
                {
                    Debug.LogError("Cannot assign client: no free slots.");
                }
            }
            else
            {
                Debug.LogWarningFormat("Client is not a visitor or in wrong state. Type: {0}, state: {1}.",
                    client.GetType().Name, client.state);
            }

            return false;
        }

        public bool UnassignClient(PersonTrainerClient client)
        {
            foreach (var t in clients_)
            {
                // Slots are matched by id, not by reference.
                if (t.client != null && t.client.id == client.id)
                {
                    t.client.trainer = null;
                    t.client = null;

                    // Closing the gap keeps assigned clients packed at the front so
                    // GetFirstFreeSlot finds the tail.
                    ReorderClientsInSlots();
                    personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// One forward pass moves a single gap to the end: for slots A, empty, B, C, step 1 pulls
        /// B, step 2 pulls C, giving A, B, C, empty.
        /// </summary>
        private void ReorderClientsInSlots()
        {
            var size = clients_.Length;
            for (var i = 0; i < size; i++)
            {
                if (clients_[i].visitorAssigned == false)
                {
                    // If the emptied slot was the current one, the selection is cleared.
                    if (currentTrainingClientIdx == i) currentTrainingClientIdx = -1;
                    if (i + 1 < size)
                    {
                        // The current index follows its client when that client moves down one
                        // slot.
                        if (currentTrainingClientIdx == i + 1) currentTrainingClientIdx--;
                        if (clients_[i + 1].visitorAssigned)
                        {
                            clients_[i].client = clients_[i + 1].client;
                            clients_[i + 1].client = null;
                        }
                    }
                }
            }
        }

        public void ResetCurrentTrainingClient()
        {
            currentTrainingClientIdx = -1;
        }

        public bool SelectNextTrainingClient()
        {
            // The search starts after the current slot and wraps around; with 3 slots and current
            // 1 it checks 2, 0, then 1, and with -1 it starts at 0.
            var startPos = currentTrainingClientIdx + 1;
            for (var i = 0; i < clients_.Length; i++)
            {
                var pos     = (i + startPos) % clients_.Length;
                var tClient = clients_[pos];
                if (tClient.state == TrainerClientType.InProgress &&
                    tClient.client.canSetTask)
                {
                    currentTrainingClientIdx = pos;
                    return true;
                }
            }

            return false;
        }

        private TrainingClientLogic GetFirstFreeSlot()
        {
            // Returns null when no slot is Empty, which makes canAssign false.
            return clients_.FirstOrDefault(x => x.state == TrainerClientType.Empty);
        }

        /// <summary>
        /// Finds the first table row whose client count exceeds the slot index and returns its
        /// 1-based level; with counts 1, 2, 2, 3, slot 1 unlocks at level 2, and 1 is returned if
        /// no row qualifies.
        /// </summary>
        private int GetUnlockLevelForClientSlot(int idx)
        {
            var table = DataTables.instance.trainerLevels;
            for (var i = 0; i < table.Length; i++)
            {
                var dtRow = table[i];
                if (dtRow.clients > idx)
                    return i + 1;
            }

            return 1;
        }

        private bool IsObjectiveLocked(int idx)
        {
            // With 2 allowed clients, slots 0 and 1 are open and slot 2 is locked.
            return (idx + 1) > GetMaxClients();
        }

        private int GetMaxClients()
        {
            var levelUpTable = DataTables.instance.trainerLevels;
            // Level is 1-based; levels past the end of the table use the last row's client count.
            var rowIndex     = level - 1;
            if (rowIndex < levelUpTable.Length)
            {
                return levelUpTable[rowIndex].clients;
            }
            else
            {
                return levelUpTable[levelUpTable.Length - 1].clients;
            }
        }

        private void SetupClients()
        {
            // The slot count comes from the saved id array, not from the current level.
            clients_ = new TrainingClientLogic[data.clientIds.Length];

            for (var i = 0; i < clients_.Length; i++)
            {
                Person person = null;
                var    id     = data.clientIds[i];

                // Invalid ids, ids not found, or persons that are not trainer clients leave the
                // slot's client null.
                if (id != PersonData.InvalidId) personManager.persons.TryGetValue(id, out person);

                // IsObjectiveLocked is passed as a delegate, so each slot checks its lock against
                // the level at the time it asks.
                clients_[i] = new TrainingClientLogic(data, i, person as PersonTrainerClient, IsObjectiveLocked, GetUnlockLevelForClientSlot(i));
            }
        }

        private static ExperienceLevels expLevels;
        private TrainingClientLogic[] clients_;
        private int currentTrainingClientIdx = -1;
    }
}
