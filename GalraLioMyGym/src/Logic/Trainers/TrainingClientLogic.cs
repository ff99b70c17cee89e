/*
 * Wraps one client slot of a trainer: its index into the trainer data's client id array, the
 * client it holds, and the level at which it unlocks. Setting client writes that client's id into
 * personData.clientIds at the slot index, or PersonData.InvalidId when the client is cleared,
 * which keeps the trainer data in step. The slot's state is derived on every read, and quest
 * progress reads 0 when there is no client or no quest.
 */
using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Logic.Trainers
{
    public class TrainingClientLogic
    {
        public int lvlUnlock { get; private set; }

        private PersonTrainerData personData;
        private PersonTrainerClient client_;
        public PersonTrainerClient client { get => client_; set => SetClient(value); }

        public TrainerClientType state => GetState();

        private int idx;
        private Func<int, bool> isLocked;
        public bool assigned => client != null;
        /// <summary>
        /// A client without a quest counts as completed, while an empty slot never does.
        /// </summary>
        public bool completed => client != null ? (client.visitorQuest != null ? client.visitorQuest.Completed : true) : false;

        public int iterationsGoal => client != null && client.visitorQuest != null ? client.visitorQuest.IterationsGoal : 0;
        public int iterationsDone => client != null && client.visitorQuest != null ? client.visitorQuest.IterationsDone : 0;

        public TrainingClientLogic(PersonTrainerData personData, int idx, PersonTrainerClient client, 
            Func<int, bool> isLocked, int lvlUnlock)
        {
            this.personData = personData;
            // The constructor stores the client directly rather than through SetClient, so
            // constructing the object does not write to personData.
            this.client_ = client;
            this.idx = idx;
            this.isLocked = isLocked;
            this.lvlUnlock = lvlUnlock;
        }

        private TrainerClientType GetState()
        {
            // The lock check comes first, so a locked slot reports Locked even if it holds a
            // client.
            if (isLocked(idx))
                return TrainerClientType.Locked;
            if (client == null)
                return TrainerClientType.Empty;
            if (completed)
                return TrainerClientType.Done;

            return TrainerClientType.InProgress;
        }

        private void SetClient(PersonTrainerClient client)
        {
            client_ = client;
            personData.clientIds[idx] = client != null ? client.id : PersonData.InvalidId;
        }

        public override string ToString()
        {
            // An assigned slot prints its client's id and name; any other slot prints its state.
            return assigned ? $"{client.id} ({client.name})" : $"{state}";
        }
    }
}
