/*
 * A trainer's client: a visitor whose equipment and exercise choices follow its unfinished
 * visitor-quest objectives and the level of the trainer serving it. The trainer is found by
 * scanning every known person for the one whose IsTrainingClient accepts this client, and is then
 * cached. Claiming a completed quest also gives the trainer the quest's trainer experience. The
 * quest's coin bonus is read from the trainer through a delegate, set both when the quest is set
 * up and after a conversion. Entering the Leaving state unassigns the client from its trainer and
 * clears the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic.Persons
{
    public class PersonTrainerClient : PersonVisitor, IPersonTrainerClientInfo, IPersonVisitorInfo, IPersonInfo
    {
        #region Fields

        /// <summary>
        /// Filled lazily by Trainer and reset to null by Unassign.
        /// </summary>
        private PersonTrainer _cachedTrainer;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Hides the base data and casts it; the constructors accept only PersonTrainerClientData.
        /// </summary>
        protected new PersonTrainerClientData data { get { return (PersonTrainerClientData)base.data; } }

        public override bool isPlayerControllable { get { return false; } }
        public override bool canBeTrainedByPlayer { get { return false; } }

        public override bool CanPerformFullIdle { get { return !Game.IsInMainMode; } }
        /// <summary>
        /// In main mode, idle routines are allowed only while Idle or InQueue, and only with no
        /// quest or with a completed quest that is not yet claimed; outside main mode the base rule
        /// applies.
        /// </summary>
        public override bool CanPerformIdleRoutines { get { return Game.IsInMainMode ? (state == PersonState.Idle || state == PersonState.InQueue) && (visitorQuest == null || (visitorQuest.Completed && !visitorQuest.Claimed)) : base.CanPerformIdleRoutines; } }

        public PersonTrainer Trainer
        {
            get
            {
                // A null lookup result is not cached, so until a trainer claims this client each
                // access scans all persons again.
                return _cachedTrainer ?? (_cachedTrainer = PersonManager.persons.Values.OfType<PersonTrainer>().FirstOrDefault(p => p.IsTrainingClient(this)));
            }
        }

        #endregion Properties

        #region Constructors

        public PersonTrainerClient(PersonTrainerClientData personData) : base(personData) { }

        public PersonTrainerClient(PersonTrainerClientData personTrainerClientData, PersonVisitor convertFrom) : base(personTrainerClientData, convertFrom)
        {
            // Carries the converted visitor's actor over to this client.
            UpdateActor(convertFrom.GetActor());
        }

        #endregion Constructors

        #region Methods

        public static Person Instantiate(PersonData personData, bool strict)
        {
            // Compares exact types, so a subclass of PersonTrainerClientData yields null here.
            if (personData.GetType() == typeof(PersonTrainerClientData))
            {
                PersonTrainerClientData personTrainerClientData = personData as PersonTrainerClientData;
                return new PersonTrainerClient(personTrainerClientData);
            }
            else
            {
                return null;
            }
        }

        public override void OnPostCreate(EntranceMode entranceMode)
        {
            // The idle task is assigned before the base post-create step runs.
            SetTask(new TaskIdle());

            base.OnPostCreate(entranceMode);
        }

        public override void OnConverted(RoomType newRoomName, EntranceMode entranceMode)
        {
            base.OnConverted(newRoomName, entranceMode);

            if (visitorQuest != null)
            {
                // Conversion can leave an existing quest, so the bonus delegate is attached here
                // as well as in SetupVisitorQuest.
                visitorQuest.GetCoinsBonusDelegate = GetTrainerCoinsBonus;
            }
        }

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            if (newState == PersonState.Leaving)
            {
                // Leaving releases the trainer so it no longer counts this client.
                Unassign();
            }
        }

        public override bool ClaimQuestRequest(bool forceClaim = false)
        {
            PersonTrainer trainer = Trainer;

            if (trainer != null)
            {
                if (visitorQuest != null && visitorQuest.Completed && !visitorQuest.Claimed)
                {
                    // TrainerExp is read before the base claim runs and is granted to the trainer
                    // only if that claim succeeds.
                    int prevTrainerExp = visitorQuest.TrainerExp;

                    if (base.ClaimQuestRequest(forceClaim))
                    {
                        trainer.AddExp(prevTrainerExp);
                        return true;
                    }
                }
            }
            else
            {
                // Without a trainer the quest is never claimed and false is returned.
                Debug.LogError("Trainer is unassigned while trying to claim quest!");
            }

            return false;
        }

        protected override void SetupVisitorQuest()
        {
            base.SetupVisitorQuest();

            if (visitorQuest != null)
            {
                visitorQuest.GetCoinsBonusDelegate = GetTrainerCoinsBonus;
            }
        }

        public List<EstateType> SelectSuitableEstateType(IEnumerable<EstateType> estateTypes)
        {
            List<EstateType> result = new List<EstateType>();

            // Selection runs only while the quest is active; otherwise an empty list is returned.
            if (visitorQuest != null && !visitorQuest.Completed && !visitorQuest.Claimed)
            {
                // Materialised once so the source sequence is not enumerated again for every
                // objective.
                var allAppropriateEstates = estateTypes.ToArray();

                foreach (VisitorQuestObjectiveLogic objective in visitorQuest.Objectives)
                {
                    if (!objective.Completed)
                    {
                        // Adds at most one estate type per unfinished objective, the first in
                        // input order that the trainer's level allows; two objectives may add the
                        // same type twice.
                        EstateType appropriateEstate = allAppropriateEstates.FirstOrDefault(e => e.trainerLevelRequirement <= Trainer.level && objective.CanUseEquipment(e));

                        if (appropriateEstate != null) result.Add(appropriateEstate);
                    }
                }
            }

            return result;
        }

        public Equipment SelectSuitableEquipment(IEnumerable<Equipment> equipment, Func<Equipment, bool> conformityCheck)
        {
            if (visitorQuest != null && !visitorQuest.Completed && !visitorQuest.Claimed)
            {
                var allAppropriateEquipment = equipment.ToArray();

                foreach (VisitorQuestObjectiveLogic objective in visitorQuest.Objectives)
                {
                    if (!objective.Completed)
                    {
                        // Objectives are tried in order, and the first one with any matching
                        // equipment in this room decides the result.
                        Equipment appropriateEquipment = allAppropriateEquipment.FirstOrDefault(e => e.roomName == roomType && conformityCheck(e) && e.estateType.trainerLevelRequirement <= Trainer.level && objective.CanUseEquipment(e.estateType));

                        if (appropriateEquipment != null) return appropriateEquipment;
                    }
                }
            }

            return null;
        }

        public Equipment SelectTrainingEquipmentCandidateAndExercise(IEnumerable<Equipment> equipment, out Exercise exercise)
        {
            if (visitorQuest != null && !visitorQuest.Completed && !visitorQuest.Claimed)
            {
                var allAppropriateEquipment = equipment.ToArray();

                foreach (VisitorQuestObjectiveLogic objective in visitorQuest.Objectives)
                {
                    if (!objective.Completed)
                    {
                        // For an exercise objective, the exercise comes from the objective itself
                        // and only the equipment is chosen.
                        if (objective.Type == VisitorQuestType.Exercise)
                        {                            
                            // Among usable equipment in this room, the highest upgrade level wins.
                            Equipment appropriateEquipment = allAppropriateEquipment
                                .Where(e => e.roomName == roomType && e.isUsable && e.estateType.trainerLevelRequirement <= Trainer.level && objective.CanUseEquipment(e.estateType))
                                .OrderByDescending(e => e.upgradeLevel)
                                .FirstOrDefault(); 

                            if (appropriateEquipment != null)
                            {
                                exercise = objective.Exercise;

                                return appropriateEquipment;
                            }
                        }
                        else if (objective.Type == VisitorQuestType.Stats)
                        {
                            // Ties on upgrade level go to the higher stat for the objective's
                            // exercise type; for two level-2 machines with stats 5 and 8, the one
                            // with 8 is picked.
                            Equipment appropriateEquipment = allAppropriateEquipment
                                .Where(e => e.roomName == roomType && e.isUsable && e.estateType.trainerLevelRequirement <= Trainer.level && objective.CanUseEquipment(e.estateType))
                                .OrderByDescending(e => e.upgradeLevel)
                                .ThenByDescending(e => e.estateType.stats.Get(objective.ExerciseType))
                                .FirstOrDefault();

                            if (appropriateEquipment != null)
                            {
                                // Picks the equipment's exercise that gives the most of the
                                // objective's stat.
                                exercise = appropriateEquipment.estateType.exercises
                                    .OrderByDescending(e => e.stats.Get(objective.ExerciseType))
                                    .First();

                                return appropriateEquipment;
                            }
                        }
                    }
                }
            }

            // The out parameter must be assigned on every path, so failure returns null for both
            // values.
            exercise = null;
            return null;
        }

        public override bool CanUseEquipment(Equipment equipment, int tier)
        {
            // Besides the equipment and trainer level checks, the quest must exist and be
            // unfinished, and it must accept the estate type at the given tier.
            return equipment.meetsLevelRequirement && equipment.estateType.trainerLevelRequirement <= Trainer.level && visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType, tier);
        }

        public override bool CanUseEquipment(Equipment equipment)
        {
            // Same as the tier overload, but without a tier for the quest check.
            return equipment.meetsLevelRequirement && equipment.estateType.trainerLevelRequirement <= Trainer.level && visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType);
        }

        private void Unassign()
        {
            PersonTrainer trainer = Trainer;

            if (trainer != null)
            {
                trainer.UnassignClient(this);
                // The cache is cleared only when a trainer was found and told to drop this client.
                _cachedTrainer = null;
            }
        }

        private float GetTrainerCoinsBonus()
        {
            PersonTrainer trainer = Trainer;

            if (trainer != null)
            {
                // coinsBonus is read as a percentage: a bonus of 25 becomes 0.25.
                return trainer.coinsBonus * 0.01f;
            }

            // With no trainer the quest gets no extra coins.
            return 0f;
        }

        #endregion Methods
    }
}
