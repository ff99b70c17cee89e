/*
 * Sends FinishEvent when any character ends any exercise while the state is active. The handler
 * accepts the full event signature but reads none of it.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForExerciseEndStep : TutorialStep
    {
        public FsmEvent FinishEvent;
        
        protected override void Subscribe()
        {
            CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
        }

        private void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            Fsm.Event(FinishEvent);
        }

        /// <summary>
        /// Runs from the base OnExit, so the static event keeps no handler from this step after the
        /// state is left.
        /// </summary>
        protected override void Unsubscribe()
        {
            CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
        }
    }
}
