/*
 * Tutorial step that sends FinishEvent to the FSM on any character selection event while its state
 * is active. The person and the selected and focus flags do not affect it.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForCharacterSelectionStep : TutorialStep
    {
        public FsmEvent FinishEvent;

        /// <summary>
        /// TutorialStep calls this on entry and Unsubscribe on exit, so the handler is attached
        /// only while the state is active.
        /// </summary>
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
