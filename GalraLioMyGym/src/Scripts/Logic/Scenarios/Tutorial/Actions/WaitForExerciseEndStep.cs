/*
 * Tutorial step that sends FinishEvent to the FSM when any character ends any exercise while its
 * state is active. The event's person, equipment, exercise, initiator and flags do not affect it.
 */
using HutongGames.PlayMaker;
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

        protected override void Unsubscribe()
        {
            CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
        }
    }
}
