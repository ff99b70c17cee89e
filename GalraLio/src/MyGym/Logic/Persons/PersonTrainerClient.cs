/*
 * A gym visitor whose training is driven by a trainer rather than the player. It picks equipment
 * and exercises from the uncompleted objectives of its visitor quest, and only allows estate types
 * whose trainer level requirement is at most its trainer's level. The trainer is found lazily by
 * scanning the manager's persons for a PersonTrainer that reports this client. That trainer is
 * cached until Unassign clears it, which happens when the client switches to Leaving. Claiming a
 * quest applies the trainer's coin bonus first, then gives the trainer the quest's trainer
 * experience only if the base claim succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Persistance;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Quests.Visitor;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Persons {
	public class PersonTrainerClient : PersonVisitor, IPersonTrainerClientInfo {
		protected new PersonTrainerClientData data => (PersonTrainerClientData) base.data;
		
		public override bool isPlayerControllable => false;

		public override bool canBeTrainedByPlayer => false;

		public override bool canPerformFullIdle => false;

		/// <summary>
		/// Idle routines run only while Idle or InQueue, and only when there is no quest or the
		/// quest is completed but not yet claimed.
		/// </summary>
		public override bool canPerformIdleRoutines =>
			(state == PersonState.Idle || state == PersonState.InQueue) && (visitorQuest == null || visitorQuest.Completed && !visitorQuest.Claimed);

		public PersonTrainer trainer {
			get {
				// Only a found trainer is cached, so while none is assigned every access rescans
				// all persons. The selection and CanUseEquipment methods read trainer.level, so
				// they expect a trainer to be assigned.
				if (_cachedTrainer == null)
					_cachedTrainer = personManager.persons.Values
						.OfType<PersonTrainer>()
						.Where(p => p.IsTrainingClient(this))
						.FirstOrDefault();
				return _cachedTrainer;
			}
		}
		private PersonTrainer _cachedTrainer;
		
		public PersonTrainerClient(IPersonManager personManager, PersonTrainerClientData personData) 
			: base(personManager, personData) {}

		/// <summary>
		/// Builds a trainer client from an existing visitor; the base visitor constructor handles
		/// what is carried over from convertFrom.
		/// </summary>
		public PersonTrainerClient(IPersonManager personManager, PersonTrainerClientData personTrainerClientData, PersonVisitor convertFrom) 
			: base(personManager, personTrainerClientData, convertFrom) {}

		public static Person Instantiate(IPersonManager personManager, PersonData personData, bool strict) {
			// Accepts only data of exactly PersonTrainerClientData type; the strict flag has no
			// effect here.
			if (personData.GetType() != typeof(PersonTrainerClientData))
				return null;

			var trainerClientData = personData as PersonTrainerClientData;
				
			return new PersonTrainerClient(personManager, trainerClientData);
		}
		
		public override void OnPostCreate(EntranceMode entranceMode) {
			SetTask(new TaskIdle());
			base.OnPostCreate(entranceMode);
		}

		public override void OnStateChanged(PersonState oldState, PersonState newState) {
			base.OnStateChanged(oldState, newState);
			if (newState == PersonState.Leaving)
				Unassign();
		}
				
		public override bool ClaimQuestRequest(bool forceClaim = false) {
			// Reads the property once into a local so the trainer lookup is not repeated below.
			var trainer = this.trainer;
			if (trainer != null) {
				if (visitorQuest != null && visitorQuest.Completed && !visitorQuest.Claimed) {
					// The trainer's bonus is scaled by 0.01, so a coinsBonus of 25 becomes 0.25 on
					// the quest.
					visitorQuest.CoinsBonus = trainer.coinsBonus*0.01f;
					// Experience is read before the base claim, and the trainer receives it only
					// when that claim returns true.
					int exp = visitorQuest.TrainerExp;

					if (base.ClaimQuestRequest(forceClaim)) {
						trainer.AddExp(exp);
						return true;
					}
				}
			} else {
				Debug.LogError("Trainer is unassigned while trying to claim quest!");
			}

			return false;
		}

		private bool Unassign() {
			var currentTrainer = trainer;
			if (currentTrainer != null) {
				var ret = currentTrainer.UnassignClient(this);
				// Clearing the cache makes the next trainer access rescan.
				_cachedTrainer = null;
				return ret;
			}

			return false;
		}

		/// <summary>
		/// Adds, for each uncompleted objective, the first given estate type allowed by the
		/// trainer's level and accepted by that objective. Two objectives can add the same type,
		/// and the list is empty when the quest is missing, completed or claimed.
		/// </summary>
		public List<EstateType> SelectSuitableEstateType(IEnumerable<EstateType> estateTypes) {
			var objectives = new List<EstateType>();

			if (visitorQuest != null && !visitorQuest.Completed && !visitorQuest.Claimed ) {
				foreach (var objective in visitorQuest.Objectives) {
					if (!objective.Completed) {
						var objectiveEstateType = estateTypes
							.Where(e => e.trainerLevelRequirement <= trainer.level && objective.CanUseEquipment(e))
							.FirstOrDefault();
                        if (objectiveEstateType != null)
                            objectives.Add(objectiveEstateType);
					}
				}
			}
            
			return objectives;
		}

		/// <summary>
		/// Objectives are tried in order, and the first one with any match wins. A match must be in
		/// this person's room, pass conformityCheck, and suit the trainer level and the objective.
		/// </summary>
		public Equipment SelectSuitableEquipment(IEnumerable<Equipment> equipment, System.Func<Equipment, bool> conformityCheck) {
			if (visitorQuest != null && !visitorQuest.Completed && !visitorQuest.Claimed ) {
				foreach (var objective in visitorQuest.Objectives) {
					if (!objective.Completed) {
						var eq = equipment
							.Where(e => e.roomName == roomName)
							.Where(e => conformityCheck(e))
							.Where(e => e.estateType.trainerLevelRequirement <= trainer.level && objective.CanUseEquipment(e.estateType))
							.FirstOrDefault();
						if (eq != null)
							return eq;
					}
				}
			}

			return null;
		}
		
		public Equipment SelectTrainingEquipmentCandidateAndExercise(IEnumerable<Equipment> equipment, out Exercise exercise) {
			if (visitorQuest != null && !visitorQuest.Completed && !visitorQuest.Claimed ) {
				foreach (var objective in visitorQuest.Objectives) {
					if (!objective.Completed) {
						// Exercise objectives use the objective's own exercise on the
						// highest-upgrade usable equipment in this room.
						if (objective.Type == VisitorQuestType.Exercise) {
							var eq = equipment
								.Where(e => e.roomName == roomName && e.isUsable)
								.Where(e => e.estateType.trainerLevelRequirement <= trainer.level && objective.CanUseEquipment(e.estateType))
								.OrderByDescending(e => e.upgradeLevel)
								.FirstOrDefault();
							if (eq != null) {
								exercise = objective.Exercise;
								return eq;
							}
						} else if (objective.Type == VisitorQuestType.Stats) {
							// Stats objectives rank by upgrade level first and by the estate
							// type's stat for the objective's exercise type second. The exercise
							// chosen is then the one on that equipment giving the most of that
							// stat.
							var eqstat = equipment
								.Where(e => e.roomName == roomName && e.isUsable)
								.Where(e => e.estateType.trainerLevelRequirement <= trainer.level && objective.CanUseEquipment(e.estateType))
								.OrderByDescending(e => e.upgradeLevel)
								.ThenByDescending(e => e.estateType.stats.Get(objective.ExerciseType))
								.FirstOrDefault();
							if (eqstat != null) {
								exercise = eqstat.estateType.exercises.OrderByDescending(e => e.stats.Get(objective.ExerciseType)).First();
								return eqstat;
							}
						}
					}
				}
			}

			exercise = null;
			return null;
		}

		/// <summary>
		/// Both overloads require the equipment to meet its level requirement, the trainer's level
		/// to be high enough, and an uncompleted quest whose objectives accept the estate type;
		/// this one also checks the tier.
		/// </summary>
		public override bool CanUseEquipment(Equipment equipment, int tier) {
			return
				equipment.meetsLevelRequirement &&
				equipment.estateType.trainerLevelRequirement <= trainer.level &&
				visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType, tier);
		}

		public override bool CanUseEquipment(Equipment equipment) {
			return
				equipment.meetsLevelRequirement &&
				equipment.estateType.trainerLevelRequirement <= trainer.level &&
				visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType);
		}
	}
}
