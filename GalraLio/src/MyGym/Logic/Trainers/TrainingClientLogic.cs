/*
 * Represents one slot in a trainer's client list, tying a slot index to the trainer's saved data
 * and the client object held there. Setting the client also writes its id, or InvalidId when
 * cleared, into clientIds at that index, so the saved list stays in step with the slots. The state
 * is worked out on every read from the lock delegate, the client and its quest, in the order
 * Locked, Empty, Done, InProgress.
 */
namespace GalraLio.MyGym.Logic.Trainers
{
    using Persons;
    using System;
    using Data.Person;

    public class TrainingClientLogic
    {
        PersonTrainerData personData;
        PersonTrainerClient client_;
        int idx;
        /// <summary>
        /// Receives the slot index and reports whether the owner's current level locks it.
        /// </summary>
        readonly Func<int, bool> isLocked = null;

        public TrainingClientLogic(PersonTrainerData personData, int idx, PersonTrainerClient client, Func<int, bool> isLocked, int lvlUnlock)
        {
            this.personData = personData;
            this.client_ = client;
            this.idx = idx;
            this.isLocked = isLocked;
            this.lvlUnlock = lvlUnlock;
        }

        /// <summary>
        /// Fixed at construction; it doesn't follow later level table changes.
        /// </summary>
        public int lvlUnlock { get; private set; }

        public PersonTrainerClient client
        {
            get { return client_; }
            set { SetClient(value); }
        }

        public TrainerClientType state
        {
            get { return GetState(); }
        }

        public bool assigned
        {
            get { return client != null; }
        }

        public bool completed
        {
            // A client with no quest also counts as completed.
            get { return client != null && (client.visitorQuest == null || client.visitorQuest.Completed); }
        }

        public int iterationsGoal
        {
            get
            {
                return client == null || client.visitorQuest == null ? 0 : client.visitorQuest.IterationsGoal;
            }
        }

        public int iterationsDone
        {
            get
            {
                return client == null || client.visitorQuest == null ? 0 : client.visitorQuest.IterationsDone;
            }
        }

        TrainerClientType GetState()
        {
            // Locked is checked first, so a locked slot reports Locked even if a client is
            // assigned.
            if (isLocked(idx))
            {
                return TrainerClientType.Locked;
            }
            else if (client == null)
            {
                return TrainerClientType.Empty;
            }
            else if (completed)
            {
                return TrainerClientType.Done;
            }
            return TrainerClientType.InProgress;
        }

        void SetClient(PersonTrainerClient client)
        {
            client_ = client;
            personData.clientIds[idx] = (client == null) ? PersonData.InvalidId : client.id;
        }

        public override string ToString()
        {
            // Shows the client's id and name when assigned, otherwise the slot state.
            return assigned ? string.Format("{0} ({1})", client.id, client.name) : state.ToString();
        }
    }
}
