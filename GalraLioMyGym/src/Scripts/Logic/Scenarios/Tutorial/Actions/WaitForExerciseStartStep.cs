/*
 * Waits until a character starts an exercise and then finishes. On enter it can clear the duration
 * labels of the three exercise selector slots, so the player does not see them. The finish comes
 * from a handler that the Subscribe and Unsubscribe overrides attach to and detach from the static
 * CharacterStartExerciseEvent.
 */
using System;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI.HUD.ExerciseSelector;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	/// <summary>
	/// Ждать начала выполнения упражнения.
	/// </summary>
	public class WaitForExerciseStartStep : TutorialStep
	{
		public bool HideExerciseDurations;

		public override void OnEnter()
		{
			base.OnEnter();
			// Clearing happens only once, on enter, and only when HideExerciseDurations is set. A
			// panel created later keeps its durations.
			if (this.HideExerciseDurations)
			{
				ExerciseSelectorPanel exerciseSelectorPanel = UnityEngine.Object.FindObjectOfType<ExerciseSelectorPanel>();
				// If no selector panel is in the scene, nothing is cleared and the step still
				// waits for the event.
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
			StaticEvent<CharacterStartExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Event += new ActionPlus<Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>(this.OnCharacterStartExerciseEvent);
		}

		protected override void Unsubscribe()
		{
			StaticEvent<CharacterStartExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Event -= new ActionPlus<Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>(this.OnCharacterStartExerciseEvent);
		}

		/// <summary>
		/// Every argument is ignored, so the first exercise start by any person on any equipment,
		/// whatever its initiator or flags, ends the step.
		/// </summary>
		private void OnCharacterStartExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
		{
			base.Finish();
		}
	}
}
