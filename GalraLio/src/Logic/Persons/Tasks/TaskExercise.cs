/*
 * Drives one person's workout on a piece of equipment. On first activation it marks the exercise
 * pending on both sides and adds a TaskGoto child toward the equipment. When that child completes,
 * Task.Update restarts this task, and the pending state starts the real exercise. Updates then
 * count down to the person's exercise end time and end the exercise on both sides. Aborting ends a
 * running workout as skipped or cancels a pending one.
 */
using System;
using Core;
using Data;
using Data.DB.Model;
using Data.Person.Info;
using Data.Room;
using Logic.Estate;
using Logic.Persons.Events;

namespace Logic.Persons.Tasks
{
	public class TaskExercise : Task
	{
        public TaskExercise(Person person, Equipment equipment, Exercise exercise, TimeSpan? customDuration)
			: base(person)
		{
			this.equipment = equipment;
            this.exercise = exercise;

            SetupInitialDuration(exercise, customDuration);
		}

        /// <summary>
        /// Restores the task from the person's state: the duration is the time left until
        /// exerciseEndTime (e.g. 90 s when the end is 90 s away), or zero if the end time is the
        /// DateTime.MaxValue marker.
        /// </summary>
        public TaskExercise(Person person, Equipment equipment)
            : base(person)
        {
			this.equipment = equipment;
            initialDuration = person.exerciseEndTime != DateTime.MaxValue.ToUniversalTime() ? person.exerciseEndTime - DateTime.UtcNow : TimeSpan.Zero;
            exercise = person.workoutExercise;
        }



        protected override bool isInterruptable { get { return false; } }

		public void UpdateDuration(TimeSpan newDuration)
		{
            // contract - target state switch handles np switch.
            person.ChangeExerciseDuration(newDuration);
            initialDuration = newDuration;
        }

        public void SwitchExercise(Exercise newExercise, TimeSpan? customDuration)
        {
            exercise = newExercise;
            SetupInitialDuration(newExercise, customDuration);

            if (person.state == PersonState.WorkoutPending)
            {
                // Replaces the goto child through SetTask, which aborts the old goto and starts
                // one aimed at the new exercise's tier.
                if (person.FindTask<TaskGoto>(true) != null)
                {
                    SetTask(new TaskGoto(person, new CharacterDestination(equipment, newExercise.tier), DataTables.instance.balanceData.Characters.Movement.moveToEquipmentToWork, true));
                }

		        person.SwitchPendingExercise(exercise, initialDuration);
                equipment.SwitchPendingExercise(exercise);
            }
            else if (person.state == PersonState.Workout)
            {
                equipment.SwitchExercise(newExercise);
                person.SwitchExercise(newExercise, initialDuration);
            }
        }
		
		#region Task Event Handlers
		
		protected override void OnActivated()
		{
			// AddTask deactivates this task and starts the goto child; when the goto completes,
			// Task.Update starts this task again and this handler runs a second time in the
			// pending state.
			if (person.state == PersonState.Idle)
			{
                // assumes move task is the last child
		        person.StartPendingExercise(equipment, exercise, initialDuration);
		        equipment.StartPendingExercise(person, exercise);
                // order of actions is important and identical for the same tasks on both sides
                AddTask(new TaskGoto(person, new CharacterDestination(equipment, exercise.tier), DataTables.instance.balanceData.Characters.Movement.moveToEquipmentToWork, true));
			}
			else if (person.state == PersonState.WorkoutPending)
			{
				// The equipment is started before the person, the same order used for the pending
				// calls above.
				equipment.StartExercise(person, false);
				person.StartExercise(false, initialDuration);
			}
		}

		protected override UpdateResult OnUpdate(float dt)
		{
			// Time left until the exercise ends; the MaxValue end-time marker maps to
			// TimeSpan.MaxValue, so the task never completes without a real end time.
			var fullfilTime = person.exerciseEndTime != DateTime.MaxValue.ToUniversalTime() ? person.exerciseEndTime - DateTime.UtcNow : TimeSpan.MaxValue;

            if (!isReadyToSkipInvoked)
            {
                if(exercise.interruptType == Exercise.InterruptType.ForBucks || exercise.interruptType == Exercise.InterruptType.ForFree)
                {
                    if(fullfilTime.TotalSeconds < DataTables.instance.balanceData.Equipment.exerciseFreeSkipTime)
    	            {
                        // Sent at most once per task, for skippable exercises, once the time left
                        // drops below the free-skip threshold.
                        EventSystem.StaticEvent<CharacterReadyToSkipExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(person, equipment, exercise);
                        isReadyToSkipInvoked = true;
                    }
                }
            }

            if (fullfilTime.TotalSeconds <= 0)
			{
                EndComplete(false);
                
                // The end time is read again after ending the exercise, and the task completes
                // only if it is still not in the future; otherwise it keeps running.
                fullfilTime = person.exerciseEndTime != DateTime.MaxValue.ToUniversalTime() ? person.exerciseEndTime - DateTime.UtcNow : TimeSpan.MaxValue;

				if (fullfilTime.TotalSeconds <= 0)
					return UpdateResult.Complete;
			}

            return UpdateResult.Running;
		}

		protected override void OnAborted()
		{
			// An abort during a running workout ends it with skip set; otherwise the pending
			// exercise is cancelled on the person and on the equipment.
			if (person.state == PersonState.Workout)
            {
				EndComplete(true);
            }
			else
			{
				person.CancelPendingExercise(false);
				equipment.CancelPendingExercise(exercise, false);
			}
		}

		#endregion

        private void EndComplete(bool skip)
        {
            // The equipment is ended only if the person's EndExercise reports success.
            if(person.EndExercise(false, skip))
            {
                equipment.EndExercise(exercise, false);
            }
        }

        private void SetupInitialDuration(Exercise exercise, TimeSpan? customDuration)
        {
            // At player level 1 the custom duration is ignored and the exercise is capped at 30 s
            // (45 s becomes 30 s, 20 s stays 20 s); at other levels a custom duration, when given,
            // replaces the exercise duration.
            initialDuration = person.personManager.gameCore.playerProfile.level != 1
                ? !customDuration.HasValue ? exercise.duration : customDuration.Value
                : exercise.duration > TimeSpan.FromSeconds(30)
                    ? TimeSpan.FromSeconds(30)
                    : exercise.duration;
        }

        private Equipment equipment;
        private TimeSpan initialDuration;
        private Exercise exercise;
        private bool isReadyToSkipInvoked = false;
    }
}
