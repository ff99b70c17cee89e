/*
 * A visitor who trains under an assigned trainer, cannot be moved or kicked by player requests,
 * and starts in an idle task once created. Its AI walks the visitor quest's objectives to pick a
 * piece of equipment in its own room together with the exercise to do on it. Claiming the quest
 * rewards the trainer with the quest's experience and then detaches this client from that trainer.
 */
using Data;
using Data.Estate;
using Data.Estate.Static;
using Data.Person;
using Data.Person.Info;
using Data.Quests.Visitor;
using Data.Room;
using Logic.Estate;
using Logic.Persons.Tasks;
using Logic.Quests;
using Logic.Quests.Visitor;
using System;

namespace Logic.Persons
{
    public class PersonTrainerClient : PersonVisitor, IPersonTrainerClientInfo
    {
        /// <summary>
        /// Assigned from outside this class; ClaimQuestRequest depends on it being set.
        /// </summary>
        public PersonTrainer trainer;
		
        public PersonTrainerClient(IPersonManager personManager, PersonTrainerClientData personData)
            : base(personManager, personData)
        {
        }

        public PersonTrainerClient(IPersonManager personManager, PersonTrainerClientData personTrainerClientData, PersonVisitor convertFrom)
            : base(personManager, personTrainerClientData, convertFrom)
        {
        }


        public new PersonTrainerClientData data
        {
            // The cast throws InvalidCastException if the base data is any other type.
            get { return (PersonTrainerClientData)base.data; }
        }

        # region Info overrides

        public override bool usesPortraits
        {
            get
            {
                return true;
            }
        }

        public override bool isControllable
        {
            get
            {
                return false;
            }
        }

		#endregion
		
		
		public static new Person Instantiate(IPersonManager personManager, PersonData personData, bool strict)
        {
            // Exact type match, so data of a subclass of PersonTrainerClientData makes this return
            // null rather than a client.
            if (personData.GetType() == typeof(PersonTrainerClientData))
            {
                PersonTrainerClientData personTrainerClientData = personData as PersonTrainerClientData;
                return new PersonTrainerClient(personManager, personTrainerClientData);
            }
            return null;
        }

        public override void OnPostCreate(Person.EntranceMode entranceMode)
        {
            // The idle task is set before the base post-create logic runs.
            SetTask(new TaskIdle(this, idleZoneName));

			base.OnPostCreate(entranceMode);
        }

		#region Callbacks

        public override bool MoveRequest(CharacterDestination destination)
        {
            // Always refuses, so move requests never redirect this person.
            return false;
        }

		public override bool KickRequest()
		{
			// Always refuses, so this person cannot be kicked out.
			return false;
		}

		public override void OnPostLoad(TimeSpan timePassedSinceSave)
		{
			base.OnPostLoad(timePassedSinceSave);
		}

		public override void OnStateChanged(PersonState oldState, PersonState newState)
		{
			base.OnStateChanged(oldState, newState);
		}

        public override bool ClaimQuestRequest()
        {
            // Experience and release happen only after the base claim succeeds; a
            // null trainer throws here.
            var quest = visitorQuest;
            if (!base.ClaimQuestRequest())
            {
                return false;
            }

            trainer.AddExp(quest.trainerExp);
            trainer.UnassignClient(this);

            return true;
        }
        # endregion
        
        
        # region AI
        /// <summary>
        /// идем по задачам квеста, и если можем данным тренажером зайтись с текущей задачей - идем
        /// </summary>
        public Equipment SelectTrainingEquipmentCandidateAndExercise(out Exercise exercise)
        {
            exercise = null;
            // With no quest, or a completed one, both the result and exercise are null.
            if ((visitorQuest == null) || visitorQuest.completed) { return null; }

            foreach (VisitorQuestObjectiveLogic objectiveLogic in visitorQuest.objectives)
            {
                if (objectiveLogic.completed) { continue; }
                switch (objectiveLogic.type)
                {
                    case VisitorQuestType.Exercise:
                        // пока работаем без юзабилити: прокидываем одно конкретное упражнение и тренажер только под него
                        Equipment result = personManager.gameCore.equipmentManager.FindEquipment(objectiveLogic.exercise.equipment.id, null, roomName, null, default(EquipmentState));
                        if (result != null)
                        {
                            exercise = objectiveLogic.exercise;
                            return result;
                        }
                        // No matching equipment in the room: move on to the next uncompleted
                        // objective.
                        break;
                    case VisitorQuestType.Stats:
                        // Stats objectives never produce equipment here.
                        break;
                    default:
                        break;
                }
            }

            // Reached when no uncompleted exercise objective has equipment in the room; exercise
            // stays null.
            return null;
        }
        #endregion
    }
}
