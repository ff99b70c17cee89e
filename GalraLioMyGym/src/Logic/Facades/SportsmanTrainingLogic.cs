/*
 * Starts sportsman exercises on gym equipment and reports when a sportsman finishes one. Train
 * first picks a sportsman, preferring the requested one and falling back to a search in the active
 * room. It then looks up the exercise's estate type and tier, checks the target equipment, and
 * checks for the needed resource. It asks the sportsman to use the equipment, and spends the
 * resource only after he accepts. The class subscribes to the character-ended-exercise event in
 * PreStart and unsubscribes in CleanUp. In between, it turns that event into OnExerciseFinish for
 * sportsmen only. QuickPurchaseSportsmen creates a new sportsman paid for with money.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;

namespace GalraLio.MyGym.Logic.Facades
{
    public class SportsmanTrainingLogic : LogicComponent<SportsmanTrainingPresenter, SportsmanTrainingLogic>
    {
        /// <summary>
        /// Raised with no arguments whenever a sportsman, and not any other kind of person, ends an
        /// exercise.
        /// </summary>
        public event Action OnExerciseFinish;
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public LogicSportAgency LogicSportAgency { get; set; }
        [Inject] public LogicSportsmen LogicSportsmen { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IStorage Storage { get; set; }

        protected override void PreStart()
        {
            base.PreStart();
            // Subscribed here and removed in CleanUp, so the handler is attached only for the
            // component's active lifetime.
            Persons.Events.CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            Persons.Events.CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
        }

        /// <summary>
        /// Filters the global exercise table by equipment id; an unknown id gives an empty list,
        /// not null.
        /// </summary>
        public List<SportExercise> GetExercisesForEquip(int estateEquipId)
        {
            return DataTables.instance.sportExercises.Where(e => e.equipmentId == estateEquipId).ToList();
        }

        public bool HasResourcesForExercise(SportExercise exercise)
        {
            var countOfResources = Storage.GetResourcesCount(exercise.needResource);
            // Counts sportsmen of the exercise's sport type in the entering, idle or
            // exercise-complete state. The second argument is null here, whereas Train's fallback
            // search passes the active room type.
            var countOfSportsmans = LogicSportsmen.GetSportsmanCount(exercise.trainFrom, null,
                new[] { PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete });
            // True only when there is at least one matching sportsman and at least one unit of the
            // required resource.
            return countOfSportsmans > 0 && countOfResources > 0;
        }

        /// <summary>
        /// Returns true only when a sportsman accepted the equipment and, unless noResourceSpending
        /// is set, the resource was spent. Every failure path logs an error and returns false.
        /// </summary>
        public bool Train(SportExercise sportExercise, int equipmentId, int preferedCharacterId, bool noResourceSpending = false)
        {
            var sportsman = default(PersonSportsman);
            // The preferred sportsman is used only if he is standing idle (not walking or talking)
            // and is of the sport type the exercise trains. Otherwise any fitting sportsman in the
            // active room is picked.
            if (preferedCharacterId != PersonData.InvalidId)
            {
                sportsman = LogicSportsmen.GetMember(preferedCharacterId);
                if (sportsman != null)
                {
                    if (sportsman.idleType != Person.IdleType.Idle || sportsman.sportsmanType != sportExercise.trainFrom)
                        sportsman = null;
                }
            }


            if (sportsman == null)
            {
                // Fallback search uses the same three states as HasResourcesForExercise,
                // restricted to the active room's type.
                sportsman = LogicSportsmen.GetSportsman(sportExercise.trainFrom, RoomManager.ActiveRoom.Type,
                    new[] { PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete });
            }

            if (sportsman != null)
            {
                EstateType estateType;
                // The exercise's equipmentId doubles as the key into the estate type table.
                if (!DataTables.instance.estateTypes.TryGetValue(sportExercise.equipmentId, out estateType))
                {
                    Debug.LogErrorFormat("No suitable Estate Type found! Sport Exercise id: {0}, Estate Type ID: {1}.", sportExercise.id, sportExercise.equipmentId);
                    return false;
                }

                // The tier must be a valid index into the estate type's exercise list. For
                // example, with 3 exercises, tiers 0 to 2 pass and tier 3 is rejected.
                if (sportExercise.exerciseTier < 0 || sportExercise.exerciseTier >= estateType.exercises.Count())
                {
                    Debug.LogErrorFormat("Wrong exercise tier! Sport Exercise id: {0}, Exercise Tier: {1}.", sportExercise.id, sportExercise.exerciseTier);
                    return false;
                }

                var exercise = estateType.exercises[sportExercise.exerciseTier];

                Estate.Equipment equipment = null;
                // When the id is absent, TryGetValue leaves equipment null, which the following
                // check catches.
                EquipmentManager.Equipments.TryGetValue(equipmentId, out equipment);
                // The equipment must exist, be built and free (Idle), and be of the same estate type
                // as the exercise.
                if (equipment == null || equipment.state != EquipmentState.Idle || equipment.estateType.id != estateType.id)
                {
                    Debug.LogErrorFormat("Cannot find suitable equipment! Estate Type ID: {0}, Room: {1}.", sportExercise.equipmentId, RoomManager.ActiveRoom);
                    return false;
                }

                // With noResourceSpending set, both this check and the later spending are skipped,
                // so the training is free.
                if (!noResourceSpending)
                {
                    if (!HasResourcesForExercise(sportExercise))
                    {
                        Debug.LogErrorFormat("Haven't resources but try to train exercise {0}.", sportExercise.id);
                        return false;
                    }
                }

                // The resource is spent only after the sportsman accepts the equipment, so a
                // refusal costs nothing.
                if (sportsman.TryToUseEquipment(equipment, exercise, sportExercise))
                {
                    if (!noResourceSpending)
                    {
                        if (Storage.SpendResource(sportExercise.needResource, new SpendingInfo(string.Empty, string.Empty)))
                        {
                            // The analytics event is dispatched only after spending succeeds,
                            // reporting one unit of sport resource for this exercise.
                            UserSpentSomething.Dispatch("SportResource", 1, new SpendingInfo("Training", sportExercise.sportLocNameId));
                        }
                        else
                        {
                            Debug.LogErrorFormat("Failed to spend resource for training sportsmen: {0}", sportExercise.needResource);
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    Debug.LogError("Sportsman refused to use equipment!");
                    return false;
                }
            }
            else
            {
                Debug.LogErrorFormat("No suitable sportman found! SportType: {0}, Room: {1}, State(s): {2}.", sportExercise.trainFrom, RoomManager.ActiveRoom,
                new[] { PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete });
                return false;
            }
        }

        public bool QuickPurchaseSportsmen(Cost sportsmenCost, SportExercise exercise)
        {
            // Money is charged before the sportsman is created. The result then depends only on
            // whether creation returned a valid id.
            var spendingMoneyResult = PlayerProfile.SpendMoney(sportsmenCost.ToItemPrice(), new SpendingInfo("Sportsmen", "exercise purchase"));
            if (spendingMoneyResult)
            {
                // Always creates a male sportsman of the sport type the exercise trains.
                var newSportsmanId = LogicSportsmen.CreateSportsman(exercise.trainFrom, PersonAppearance.Gender.Male, new SpendingInfo("BuyWithBucks", exercise.trainFrom.ToString()), null, "sportsman_spawn_quick");
                return newSportsmanId != PersonData.InvalidId;
            }

            return false;
        }

        /// <summary>
        /// Persons that are not sportsmen are ignored. The equipment, exercise and flags are not
        /// passed on to OnExerciseFinish listeners.
        /// </summary>
        private void OnCharacterEndedExerciseEvent(Person person, Estate.Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            var sportsman = person as PersonSportsman;
            if (sportsman != null)
            {
                OnExerciseFinish?.Invoke();
            }
        }
    }
}
