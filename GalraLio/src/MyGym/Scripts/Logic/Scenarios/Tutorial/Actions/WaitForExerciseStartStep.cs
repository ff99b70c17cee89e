/*
 * Finishes when any character starts an exercise. When HideExerciseDurations is set, it first
 * blanks the duration texts of the three exercise slots in the exercise selector panel. Unlike
 * most of the wait steps, it calls Finish rather than sending an FSM event.
 */
using System;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.View.UI.HUD.ExerciseSelector;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForExerciseStartStep : TutorialStep
    {
        public bool HideExerciseDurations;
        public override void OnEnter()
        {
            // base.OnEnter runs first, so the start-exercise handler is already subscribed before
            // the panel texts are cleared.
            base.OnEnter();
            if (HideExerciseDurations)
            {
                var exerciseSelectorPanel = UnityEngine.Object.FindObjectOfType<ExerciseSelectorPanel>();
                // If no panel is in the scene, the durations are left as they are.
                if (exerciseSelectorPanel != null)
                {
                    exerciseSelectorPanel.exercise1.txtDuration = string.Empty;
                    exerciseSelectorPanel.exercise2.txtDuration = string.Empty;
                    exerciseSelectorPanel.exercise3.txtDuration = string.Empty;
                }
            }
        }

        protected override void Subscribe()
        {
            CharacterStartExerciseEvent.Event += OnCharacterStartExerciseEvent;
        }

        private void OnCharacterStartExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            // Every argument is ignored, so any character and exercise will do.
            Finish();
        }

        protected override void Unsubscribe()
        {
            CharacterStartExerciseEvent.Event -= OnCharacterStartExerciseEvent;
        }
    }
}
