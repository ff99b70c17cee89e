/*
 * Manages the gym's trainers: it lists them, prices and starts hiring, and links a selected
 * visitor to a trainer as a client. Trainers are every PersonTrainer in the person manager,
 * ordered by spawn time. The trainer count selects the row of the trainerUnlocks table used for
 * the next hire, so with two trainers, entry 2 prices the third. Hiring runs a tutorial sequence
 * rather than adding a trainer directly. Assigning takes two steps: RememberSelectedVisitor stores
 * the selected visitor, and AssignVisitorToTrainer later hands it to the trainer at an index. XP
 * updates for trainers reach the presenter through a static event subscribed in PreStart and
 * removed in CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Analytics;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Trainers.Facade
{
    public class LogicTrainers : LogicComponent<PresentationTrainers, LogicTrainers>
    {
        /// <summary>
        /// Set only by RememberSelectedVisitor. It is cleared after a successful assignment.
        /// </summary>
        public PersonVisitor visitorToAssign { get; private set; }
        public IEnumerable<PersonTrainer> trainers => GetTrainers();
        public bool goingToAssign => visitorToAssign != null;
        public bool availableSomeone => GetIsAvailableSomeone();
        /// <summary>
        /// One trainer is allowed per unlock table entry.
        /// </summary>
        public int maxTrainersCount => DataTables.instance.trainerUnlocks.Length;
        public int nextLevelHire => NextLevelHire();
        public Cost hireCost => HireCost();
        /// <summary>
        /// Reads the first unlock entry, so an empty trainerUnlocks table throws here.
        /// </summary>
        public int UnlockLevel => DataTables.instance.trainerUnlocks[0].level;
        public bool IsLocked => playerProfile.level < UnlockLevel;
        public ICollection<Equipment> equipments => gameCore.equipmentManager.equipment.Values;

        private IPersonManager personManager => gameCore.personManager;

        //@Override
        protected override void PreStart()
        {
            // Must be paired with the removal in CleanUp, or the static event keeps calling this
            // instance.
            StaticEvent<CharacterExperienceUpdatedEvent.Delegate, Person, int>.Event += OnXpUpdate;
        }

        //@Override
        protected override void CleanUp()
        {
            StaticEvent<CharacterExperienceUpdatedEvent.Delegate, Person, int>.Event -= OnXpUpdate;
        }

        /// <summary>
        /// Applies the same level check as IsLocked, wrapped as a CanUseFeatureResult.
        /// </summary>
        public CanUseFeatureResult canUseMyFeature
        {
            get
            {
                // locked by level
                if (playerProfile.level < DataTables.instance.trainerUnlocks[0].level)
                {
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel);
                }

                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
            }
        }

        public bool CanBuyEstateType(EstateType estateType)
        {
            return gameCore.shopUltimate.IsEquipmentAvailableToBuy(estateType);
        }

        public EquipShopItem getEquipShopItem(EstateType estateType)
        {
            // Matches by estate id and returns null when no equipment shop item has it.
            return gameCore.shopUltimate.GetItems<EquipShopItem>().Where(item => item.Estate.id == estateType.id).FirstOrDefault();
        }

        public void OnXpUpdate(Person person, int xp)
        {
            if (person is PersonTrainer trainer)
            {
                Presenter.OnXpUpdate(trainer, xp);
            }
        }

        /// <summary>
        /// Returning true means only that the hiring tutorial started. The trainer itself is added
        /// by that sequence. Hiring is refused while any tutorial runs or tutorials are blocked.
        /// </summary>
        public bool HireTrainer()
        {
            if (DebugHacks.disableTrainers)
                return false;

            if (gameCore.quests.tutorial.isRunning || gameCore.quests.tutorial.forceBlockTutorialsStart)
            {
                return false;
            }

            var trainersArr = trainers.ToArray();

            // With two existing trainers, the fallback name is "Trainer 2", unless trainerNames
            // has an entry for key 2.
            var trainerName = "Trainer " + trainersArr.Count();
            if (DataTables.instance.trainerNames.TryGetValue(trainersArr.Count(), out var locName))
            {
                trainerName = locName.name;
            }

            { // run tutorial
                // The MoneyInfo index is one-based: with two trainers it reads "idx 3".
                var tutor = new TutorSequenceNewTrainer(
                    gameCore,
                    gameCore.quests.tutorial.Presenter,
                    hireCost,
                    new MoneyInfo("HireTrainer", "idx " + (trainersArr.Length + 1)),
                    trainerName
                );
                // Init is called before the sequence is handed to the tutorial runner.
                tutor.Init();

                gameCore.quests.tutorial.RunSequence(tutor);
            }

            return true;
        }

        public void RememberSelectedVisitor()
        {
            if (DebugHacks.disableTrainers)
                return;

            // A negative id means nothing is selected. A selected person who is not a visitor also
            // leaves visitorToAssign null through the as cast.
            if (personManager.selectedCharacterId >= 0)
            {
                visitorToAssign = personManager.persons[personManager.selectedCharacterId] as PersonVisitor;
            }
            else
            {
                visitorToAssign = null;
            }
        }

        public PersonTrainerClient AssignVisitorToTrainer(int trainerIdx)
        {
            if (DebugHacks.disableTrainers)
                return null;

            if (visitorToAssign == null)
            {
                Debug.LogError("AssignVisitorToTrainer : visitorToAssign == null");
                return null;
            }

            // The index refers to the spawn-time order produced by GetTrainers.
            var trainersArr = GetTrainers().ToArray();
            if (trainerIdx < trainersArr.Length)
            {
                var trainer = trainersArr[trainerIdx];
                var client = trainer.AssignClient(visitorToAssign);
                if (client != null)
                {
                    // Cleared only on success, so after a failed assignment the same visitor can
                    // be tried with another trainer.
                    visitorToAssign = null;
                    return client;
                }
                else
                {
                    Debug.LogWarning("AssignVisitorToTrainer : can't assign visitor ");
                }
            }
            else
            {
                Debug.LogError("AssignVisitorToTrainer wrong idx " + trainerIdx);
            }

            return null;
        }

        public string BestWorkstationForTrainer(IPersonTrainerInfo trainer)
        {
            // Asks the shop for the best equipment at the trainer's level and returns its
            // localized name.
            var bestEquipment = gameCore.shopUltimate.BestEquipmentForTrainerLevel(trainer.level);
            string nameID = bestEquipment.locNameId;
            return Loc.Get(nameID);
        }

        public PersonTrainer SelectedTrainer()
        {
            // The key check covers a negative or outdated selected id before indexing.
            if (personManager.persons.ContainsKey(personManager.selectedCharacterId))
            {
                var trainer = personManager.persons[personManager.selectedCharacterId];

                if (trainer is PersonTrainer)
                {
                    return trainer as PersonTrainer;
                }
            }

            return null;
        }

        /// <summary>
        /// True if any trainer is currently training the person with this id.
        /// </summary>
        public bool IsTrainerClient(int id)
        {
            foreach (var trainer in trainers)
            {
                if (trainer.IsTrainingClient(id))
                {
                    return true;
                }
            }
            return false;
        }

        public PersonAppearance GetTrainerAppearance(int trainerIdx)
        {
            return gameCore.personManager.GetTrainerAppearance(trainerIdx);
        }

        // ### PRIVATE METHODS ###

        IEnumerable<PersonTrainer> GetTrainers()
        {
            // Lazily evaluated, so every enumeration of trainers re-queries the person manager and
            // reflects hires or removals at that moment.
            return personManager.persons.Values
                .Where(person => person is PersonTrainer)
                .OrderBy(person => person.spawnTime)
                .Select(person => person as PersonTrainer);
        }
        
        /// <summary>
        /// Prices the next hire from the unlock row for the current trainer count. When every row
        /// is used, it logs an error and returns 100 coins.
        /// </summary>
        Cost HireCost()
        {
            var unlock = CurrentTraunersUnlock();
            if (unlock != null)
            {
                return new Cost(
                    unlock.price_type,
                    unlock.hirePrice,
                    unlock.level
                );
            }
            else
            {
                Debug.LogError("LogicTrainers::HirePrice unlock == NULL");
                return new Cost(Cost.CostType.CoinsOnly, 100, 0);
            }
        }

        /// <summary>
        /// Returns the first unlock level above the player's, in table order. With levels 5, 10 and
        /// 20 and a player at level 7, it returns 10. It returns -1 when none is higher.
        /// </summary>
        int NextLevelHire()
        {
            foreach (var unlock in DataTables.instance.trainerUnlocks)
            {
                if (unlock.level > playerProfile.level)
                    return unlock.level;
            }

            return -1;
        }

        // Can be NULL
        TrainerUnlock CurrentTraunersUnlock()
        {
            var trainersCount = trainers.Count();
            var unlocks = DataTables.instance.trainerUnlocks;

            if (trainersCount < unlocks.Length)
            {
                return unlocks[trainersCount];
            }
            else
            { // max trainers
                return null;
            }
        }

        /// <summary>
        /// True only if some trainer at or above the given level also has a free client slot.
        /// </summary>
        public bool IsAvailableWithSkill(int level)
        {
            var trainers = GetTrainers();
            foreach (var tr in trainers)
            {
                if (tr.level >= level)
                {
                    if (tr.hasFreeSlot)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any trainer has a free client slot.
        /// </summary>
        private bool GetIsAvailableSomeone()
        {
            foreach (var trainer in trainers)
            {
                if (trainer.hasFreeSlot)
                    return true;
            }

            return false;
        }
    }
}
