/*
 * Sends FinishEvent on the first selection event of any kind while the state is active. The person
 * and the selected and focus flags are not checked, so a deselection also triggers it.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForCharacterSelectionStep : TutorialStep
    {
        public FsmEvent FinishEvent;

        protected override void Subscribe()
        {
            SetSelectionEvent.Event += OnSelectionEvent;
        }

        private void OnSelectionEvent(Person person, bool selected, bool focus)
        {
            Fsm.Event(FinishEvent);
        }

        protected override void Unsubscribe()
        {
            SetSelectionEvent.Event -= OnSelectionEvent;
        }
    }
}
