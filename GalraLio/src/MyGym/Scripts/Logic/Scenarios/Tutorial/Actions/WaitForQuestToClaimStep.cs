/*
 * Sends FinishEvent when a visitor quest claimed request fires for any person while the state is
 * active. The handler is attached and detached through the base enter and exit.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForQuestToClaimStep : TutorialStep
    {
        public FsmEvent FinishEvent;

        protected override void Subscribe()
        {
            VisitorQuestClaimedRequest.Event += OnVisitorQuestClaimed;
        }

        private void OnVisitorQuestClaimed(Person person)
        {
            Fsm.Event(FinishEvent);
        }

        protected override void Unsubscribe()
        {
            VisitorQuestClaimedRequest.Event -= OnVisitorQuestClaimed;
        }
    }
}
