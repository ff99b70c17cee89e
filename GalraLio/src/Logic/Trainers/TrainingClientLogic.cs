/*
 * Holds one client slot of a trainer: which client occupies it, whether it is unlocked, and that
 * client's quest progress. Setting client writes the client's id, or InvalidId, into the trainer
 * data's clientIds at this slot's index. State is derived in a fixed order: locked, then empty,
 * then done, otherwise in progress.
 */
using System;
using Data.Person;
using Logic.Persons;

namespace Logic.Trainers
{
    public class TrainingClientLogic
    {
        public int lvlUnlock { get; private set; }

        private PersonTrainerData personData;
        private PersonTrainerClient client_;

        private int idx;

        /// <summary>
        /// Called with this slot's index to decide whether the slot is locked.
        /// </summary>
        private Func<int, bool> isLocked;

        public PersonTrainerClient client
        {
            get { return client_; }
            set { SetClient(value); }
        }

        public TrainerClientType state
        {
            get { return GetState(); }
        }

        public bool visitorAssigned
        {
            get { return client != null; }
        }

        public bool completed
        {
            // Progress reads false or 0 when there is no client or no quest, so an empty slot
            // shows 0 of 0.
            get { return client != null && client.visitorQuest != null && client.visitorQuest.completed; }
        }

        public int iterationsGoal
        {
            get { return client != null && client.visitorQuest != null ? client.visitorQuest.iterationsGoal : 0; }
        }

        public int iterationsDone
        {
            get { return client != null && client.visitorQuest != null ? client.visitorQuest.iterationsDone : 0; }
        }

        public TrainingClientLogic(
            PersonTrainerData personData,
            int idx,
            PersonTrainerClient client,
            Func<int, bool> isLocked,
            int lvlUnlock)
        {
            this.personData = personData;
            // Assigns the backing field directly, so construction does not rewrite clientIds.
            client_ = client;
            this.idx = idx;
            this.isLocked = isLocked;
            this.lvlUnlock = lvlUnlock;
        }

        private TrainerClientType GetState()
        {
            // Locking wins, so a locked slot reports Locked even with a client in it.
            if( isLocked( idx ) ) return TrainerClientType.Locked;

            if( client == null ) return TrainerClientType.Empty;

            if( completed ) return TrainerClientType.Done;

            return TrainerClientType.InProgress;
        }

        private void SetClient( PersonTrainerClient client )
        {
            client_ = client;
            // idx must lie within clientIds.
            personData.clientIds[ idx ] = client == null ? PersonData.InvalidId : client.id;
        }
    }
}
