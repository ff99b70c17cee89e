/*
 * Read-only trainer view of a person: level, experience text and progress, client limit and free
 * slot, level-up flag, coin bonus, next unlock and current training clients.
 */
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Trainers;

namespace GalraLio.MyGym.Data.Person.Info
{
    public interface IPersonTrainerInfo : IPersonInfo
    {
        int level { get; }

        string expTxt { get; }
        float expProgress { get; }

        int clientsMax { get; }
        bool hasFreeSlot { get; }
        bool canLevelUp { get; }

        int coinsBonus { get; }

        PersonTrainer.TrainerUnlockInfo nextUnlock { get; }

        TrainingClientLogic[] clients { get; }

    }

    
}
