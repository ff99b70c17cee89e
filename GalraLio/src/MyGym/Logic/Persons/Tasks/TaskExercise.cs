/*
 * Drives one exercise on a piece of equipment for a person, using the person's state to choose
 * what each activation does. From Idle it schedules a pending exercise and adds a TaskGoto child
 * that walks to the equipment. When that child completes, Task.Update restarts this task, and the
 * second activation, now in WorkoutPending, starts the exercise. OnUpdate then watches the
 * person's exercise end time, sends a ready-to-skip event once near the end and ends the exercise
 * when the time runs out. Aborting ends a running exercise as skipped or cancels a pending one,
 * and a failed walk cancels both the pending exercise and this task.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Persons.Events;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public class TaskExercise : Task
    {
        /// <summary>
        /// The duration comes from SetupInitialDuration, so at player level 1 a given
        /// customDuration is replaced.
        /// </summary>
        public TaskExercise(Person person, Estate.Equipment equipment, Exercise exercise, Data.Person.ExerciseInitiator initiator, TimeSpan? customDuration = null, Data.Person.MovementSettings customMovementSettings = null)
        {
            this.equipment    = equipment;
            this.exercise     = exercise;
            this.initiator    = initiator;
            this.customMovementSettings = customMovementSettings;
            this.initialDuration = SetupInitialDuration(person, exercise, customDuration);
        }

        /// <summary>
        /// Rebuilds the task for a person already waiting for or doing an exercise; the duration is
        /// the time left until the person's end time, or zero when that end time is the UTC
        /// MaxValue marker. initiator and customMovementSettings stay at their defaults.
        /// </summary>
        public TaskExercise(Person person, Estate.Equipment equipment)
        {
            this.equipment     = equipment;
            this.initialDuration = person.exerciseEndTime == System.DateTime.MaxValue.ToUniversalTime() ? TimeSpan.Zero : person.exerciseEndTime - DateTime.UtcNow;
            this.exercise      = person.workoutExercise;
        }

        /// <summary>
        /// Always false, but while the TaskGoto child is live, Task.interruptable reports the
        /// child's value instead.
        /// </summary>
        protected override bool isInterruptable { get { return false; } }

        public Exercise taskExercise { get { return exercise; } }

        /// <summary>
        /// The person's duration is only changed while an exercise is pending or running; the
        /// stored value is updated in every case and used by the next SchedulePendingExercise or
        /// StartExercise.
        /// </summary>
        public void UpdateDuration(TimeSpan newDuration)
        {
            var state = person.state;
            if (state == Data.Person.PersonState.WorkoutPending ||
                     state == Data.Person.PersonState.Workout)
            {
                person.ChangeExerciseDuration(newDuration);
            }
            this.initialDuration = newDuration;
        }

        public bool SwitchExercise(Exercise newExercise, TimeSpan? customDuration = null)
        {
            var state = person.state;
            var initialDuration = SetupInitialDuration(person, newExercise, customDuration);
            // The person decides whether the switch is allowed; on false, nothing in this task
            // changes.
            if (person.SwitchExercise(newExercise, initialDuration))
            {
                exercise = newExercise;
                this.initialDuration = initialDuration;

                // If the person is still walking to the equipment, SetTask aborts that walk and
                // replaces it with one to the new exercise's tier, using the balance table's
                // MoveToEquipmentToWork settings rather than customMovementSettings.
                if (state == Data.Person.PersonState.WorkoutPending &&
                         person.FindTask<Tasks.TaskGoto>(recursive: true) != null)
                {
                    SetTask(person,
                        new Tasks.TaskGoto(
                            new Data.Room.CharacterDestination(equipment, newExercise.tier),
                            Data.DataTables.instance.balanceData.Characters.Movement.MoveToEquipmentToWork,
                            noInterrupt: true));
                }
                return true;
            }
            return false;
        }

        protected override void OnActivated()
        {
            // In Workout, as for a task rebuilt by the second constructor, the exercise is already
            // running and nothing is started.
            var state = person.state;
            // The exercise is scheduled before the walk child is added; AddTask then deactivates
            // this task and starts the child.
            if (state == Data.Person.PersonState.Idle)
            {
                person.SchedulePendingExercise(equipment, exercise, initiator, initialDuration);
                AddTask(person,
                    new Tasks.TaskGoto(
                        new Data.Room.CharacterDestination(equipment, exercise.tier),
                        customMovementSettings ?? Data.DataTables.instance.balanceData.Characters.Movement.MoveToEquipmentToWork,
                        noInterrupt: true));
            }
            else if (state == Data.Person.PersonState.WorkoutPending)
            {
                // Reached when this task is restarted after its walk child completed.
                person.StartExercise(initialDuration);
            }
            else if (state == Data.Person.PersonState.Workout)
            {

            }
        }

        protected override UpdateResult OnUpdate(float dt)
        {
            // An end time equal to DateTime.MaxValue in UTC means no end, so the remaining time is
            // TimeSpan.MaxValue and the exercise never runs out.
            TimeSpan remainingDuration = person.exerciseEndTime == System.DateTime.MaxValue.ToUniversalTime() ? TimeSpan.MaxValue : person.exerciseEndTime - DateTime.UtcNow;

            // Sent at most once per task, and only when the exercise is interruptible ForBucks or
            // ForFree and fewer than exerciseFreeSkipTime seconds remain.
            if (!isReadyToSkipInvoked)
            {
                if (exercise.interruptType == Exercise.InterruptType.ForBucks ||
                    exercise.interruptType == Exercise.InterruptType.ForFree)
                {
                    if (remainingDuration.TotalSeconds < Data.DataTables.instance.balanceData.Equipment.exerciseFreeSkipTime)
                    {
                        Core.EventSystem.StaticEvent<Events.CharacterReadyToSkipExerciseEvent.Delegate, Person, Estate.Equipment, Exercise>.Send(person, equipment, exercise);
                        isReadyToSkipInvoked = true;
                    }
                }
            }
            // After TryToEndExercise the end time is read again: if it now lies in the future the
            // task keeps running, otherwise it completes.
            if (remainingDuration.TotalSeconds <= 0.0)
            {
                EndComplete(false);
                remainingDuration = person.exerciseEndTime == System.DateTime.MaxValue.ToUniversalTime() ? TimeSpan.MaxValue : person.exerciseEndTime - DateTime.UtcNow;
                return remainingDuration.TotalSeconds <= 0.0 ? UpdateResult.Complete : UpdateResult.Running;
            }
            return UpdateResult.Running;
        }

        protected override void OnAborted()
        {
            // Runs after Task.Abort has already aborted and dropped any walk child.
            if (person.state == Data.Person.PersonState.Workout)
            {
                EndComplete(skip: true);
            }
            else if (person.state == Data.Person.PersonState.WorkoutPending)
            {
                person.CancelPendingExercise();
            }
        }

        protected override bool OnChildFinished(bool isCanceled, Task child)
        {
            if (person.state == Data.Person.PersonState.WorkoutPending &&
                     child is Tasks.TaskGoto)
            {
                var task = child as Tasks.TaskGoto;
                // A failed walk cancels the pending exercise, and returning false makes
                // Task.Update return Canceled for this task.
                if (isCanceled)
                {
                    UnityEngine.Debug.LogWarningFormat("Goto Task failed, canceling exercise too! Result: {0}.", task.result);
                    person.CancelPendingExercise();
                    return false;
                }
                else
                {
                    // Returning true lets Task.Update restart this task, whose OnActivated then
                    // starts the exercise.
                    return true;
                }
            }
            // Any other case is logged and accepted.
            UnityEngine.Debug.LogWarningFormat("Unexpected child finished event received or person's state is wrong: state: {0}, isCanceled: {1}, child task: {2}.",
                person.state,
                isCanceled,
                child);
            return true;
        }



        /// <summary>
        /// skip adds ExerciseFlags.Skip; whether the person reached a new level is not used here.
        /// </summary>
        void EndComplete(bool skip)
        {
            ExerciseFlags exerciseFlags = ExerciseFlags.None;

            if (skip)
                exerciseFlags |= ExerciseFlags.Skip;

            bool isNewPersonLevel;
            person.TryToEndExercise(out isNewPersonLevel, exerciseFlags);
        }

        /// <summary>
        /// At player level 1 the exercise's own duration is used, capped at 30 seconds, and
        /// customDuration is ignored: 45 s gives 30 s, while 20 s stays 20 s. At other levels
        /// customDuration wins when given.
        /// </summary>
        private static TimeSpan SetupInitialDuration(Person person, Exercise exercise, TimeSpan? customDuration)
        {
            if (person.personManager.gameCore.playerProfile.level == 1)
            {
                if (exercise.duration > TimeSpan.FromSeconds(30))
                    return TimeSpan.FromSeconds(30);

                return exercise.duration;
            }
            else
            {
                if (!customDuration.HasValue)
                {
                    return exercise.duration;
                }
                else
                {
                    return customDuration.Value;
                }
            }
        }

        Estate.Equipment           equipment;
        TimeSpan                    initialDuration;
        Data.Exercise                            exercise;
        Data.Person.ExerciseInitiator initiator;
        Data.Person.MovementSettings  customMovementSettings;
        /// <summary>
        /// Guards the ready-to-skip event so it is sent only once.
        /// </summary>
        bool isReadyToSkipInvoked = false;
    }
}
