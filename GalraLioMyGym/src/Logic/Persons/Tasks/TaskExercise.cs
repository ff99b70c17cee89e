/*
 * Runs one exercise for a person on a piece of equipment as a task that cannot be interrupted. On
 * activation, an idle person gets a pending exercise scheduled and a child walk to the equipment.
 * A pending person has the exercise started, and a person already working out is simply resumed.
 * Each update measures the time left from the person's exercise end time, announces a skip chance
 * once, and asks the person to end the exercise when time runs out. Aborting ends a running
 * workout as skipped or cancels a pending one, and so does a failed walk.
 */
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Rooms;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public class TaskExercise : Task
    {
        private readonly Equipment equipment;
        /// <summary>
        /// Duration handed to the person when the exercise is scheduled or started; SwitchExercise
        /// and UpdateDuration replace it, so a later activation uses the newest value.
        /// </summary>
        private TimeSpan initialDuration;
        private Exercise exercise;
        private readonly ExerciseInitiator initiator;
        private readonly IDateTime dateTime;
        private readonly MovementSettings customMovementSettings;
        /// <summary>
        /// Makes OnUpdate send the ready-to-skip event at most once per task.
        /// </summary>
        private bool isReadyToSkipInvoked;
        
        protected override bool isInterruptable => false;
        public Exercise Exercise => exercise;

        public TaskExercise(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, IDateTime dateTime,
            TimeSpan? customDuration = null, MovementSettings customMovementSettings = null)
        {
            this.equipment = equipment;
            this.exercise = exercise;
            this.initiator = initiator;
            this.dateTime = dateTime;
            this.customMovementSettings = customMovementSettings;
            this.initialDuration = SetupInitialDuration(person, exercise, customDuration);
        }

        /// <summary>
        /// Resumes a person who already holds an exercise, taking the exercise from the person and
        /// the duration from the time left until exerciseEndTime; DateTime.MaxValue maps to
        /// TimeSpan.MaxValue instead of being subtracted. Initiator and movement settings are not
        /// assigned here.
        /// </summary>
        public TaskExercise(Person person, Equipment equipment, IDateTime dateTime)
        {
            this.dateTime = dateTime;
            this.equipment = equipment;
            this.initialDuration = person.exerciseEndTime == DateTime.MaxValue ? TimeSpan.MaxValue : person.exerciseEndTime - dateTime.UtcNow;
            this.exercise = person.workoutExercise;
        }

        /// <summary>
        /// The person is updated only while the exercise is pending or running, but the value is
        /// stored in every state.
        /// </summary>
        public void UpdateDuration(TimeSpan newDuration)
        {
            switch (this.Person.state)
            {
                case PersonState.WorkoutPending:
                case PersonState.Workout:
                    this.Person.ChangeExerciseDuration(newDuration);
                    break;
            }

            initialDuration = newDuration;
        }

        /// <summary>
        /// The person decides whether the switch happens; on refusal the old exercise and duration
        /// stay and false is returned. If the person was still pending and a walk exists, the walk
        /// is replaced by one to the same equipment with the default move-to-equipment settings.
        /// </summary>
        public bool SwitchExercise(Exercise newExercise, TimeSpan? customDuration = null)
        {
            var prevPersonState = this.Person.state;
            var newExerciseInitialDuration = SetupInitialDuration(this.Person, newExercise, customDuration);
            if (this.Person.SwitchExercise(newExercise, newExerciseInitialDuration))
            {
                exercise = newExercise;
                initialDuration = newExerciseInitialDuration;

                if (prevPersonState == PersonState.WorkoutPending)
                {
                    if (this.Person.FindTask<TaskGoto>(true) != null)
                    {
                        SetTask(this.Person, new TaskGoto(new EquipmentDestination(equipment), DataTables.instance.balanceData.Characters.Movement.MoveToEquipmentToWork));
                    }
                }
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// For Idle the exercise is scheduled before the walk child is added; the walk uses the
        /// custom movement settings when given.
        /// </summary>
        protected override void OnActivated()
        {
            switch (this.Person.state)
            {
                case PersonState.Idle:
                    this.Person.SchedulePendingExercise(equipment, exercise, initiator, initialDuration);
                    AddTask(this.Person, new TaskGoto(new EquipmentDestination(equipment), customMovementSettings ?? DataTables.instance.balanceData.Characters.Movement.MoveToEquipmentToWork));
                    break;
                case PersonState.WorkoutPending:
                    this.Person.StartExercise(initialDuration);
                    break;
                case PersonState.Workout:
                    break;
            }
        }

        protected override UpdateResult OnUpdate(float dt)
        {
            // An end time of DateTime.MaxValue means no end: TimeSpan.MaxValue never reaches the
            // skip threshold or zero.
            var workoutLeft = this.Person.exerciseEndTime == DateTime.MaxValue ? TimeSpan.MaxValue : this.Person.exerciseEndTime - dateTime.UtcNow;
            if (!isReadyToSkipInvoked)
            {
                var isFreeSkipAvailable = exercise.interruptType == Exercise.InterruptType.ForBucks || exercise.interruptType == Exercise.InterruptType.ForFree;
                // Example: with 8 seconds left and a FreeSkipThreshold of 10 the event is sent
                // now; with 12 left it waits.
                if (isFreeSkipAvailable && workoutLeft.TotalSeconds <= this.Person.SkipSettings.FreeSkipThreshold)
                {
                    EventSystem.StaticEvent<CharacterReadyToSkipExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(this.Person, equipment, exercise);
                    isReadyToSkipInvoked = true;
                }
            }
            
            if (workoutLeft.TotalSeconds <= 0)
            {
                EndComplete(false);
                // Measured again after the end attempt: the task completes only if the end time is
                // now past, otherwise it keeps running.
                workoutLeft = this.Person.exerciseEndTime == DateTime.MaxValue ? TimeSpan.MaxValue : this.Person.exerciseEndTime - dateTime.UtcNow;
                if (workoutLeft.TotalSeconds <= 0) return UpdateResult.Complete;
            }

            return UpdateResult.Running;
        }

        protected override void OnAborted()
        {
            if (this.Person.state == PersonState.Workout)
            {
                EndComplete(true);
            }
            else if (this.Person.state == PersonState.WorkoutPending)
            {
                this.Person.CancelPendingExercise();
            }
        }
        
        /// <summary>
        /// Only a walk finishing while pending is expected: a cancelled walk cancels the exercise
        /// and returns false, a successful one returns true, and anything else is logged and
        /// returns true.
        /// </summary>
        protected override bool OnChildFinished(bool isCanceled, Task child)
        {
            if (this.Person.state == PersonState.WorkoutPending && child is TaskGoto)
            {
                var gotoTask = (TaskGoto)child;
                
                if (isCanceled)
                {
                    Debug.LogWarningFormat($"Goto Task failed, canceling exercise too! Result: {gotoTask.Result}.");
                    this.Person.CancelPendingExercise();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                Debug.LogWarningFormat($"Unexpected child finished event received or person's state is wrong: state: {this.Person.state}, isCanceled: {isCanceled}, child task: {child}.");
                return true;
            }
        }

        private void EndComplete(bool skip)
        {
            this.Person.TryToEndExercise(out var __, skip ? ExerciseFlags.ToSkipIt : ExerciseFlags.None);
        }

        /// <summary>
        /// Level 1 caps the duration at 30 seconds and ignores the custom duration: a 45-second
        /// exercise becomes 30 and a 20-second one stays 20.
        /// </summary>
        private static TimeSpan SetupInitialDuration(Person person, Exercise exercise, TimeSpan? customDuration)
        {
            if (person.PlayerProfile.level == 1)
            {
                const int firstTutorialTraineeExerciseTime = 30;
                return exercise.duration > TimeSpan.FromSeconds(firstTutorialTraineeExerciseTime)
                    ? TimeSpan.FromSeconds(firstTutorialTraineeExerciseTime)
                    : exercise.duration;
            }
            else
            {
                return customDuration ?? exercise.duration;
            }
        }
    }
}
