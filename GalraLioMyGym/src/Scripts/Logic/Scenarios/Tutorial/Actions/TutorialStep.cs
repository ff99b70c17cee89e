/*
 * Base for the tutorial FSM actions. On each state entry it finds the scene's
 * PresentationTutorial, stores it in Presenter for subclasses, and calls Subscribe. On exit it
 * calls Unsubscribe, so event-driven subclasses listen only while their state is active.
 */
using HutongGames.PlayMaker;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.PlayMaker;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    [ActionCategory("My Gym Tutorial")]
    public class TutorialStep : InjectableFsmStateAction
    {
        protected PresentationTutorial Presenter;

        public override void OnEnter()
        {
            base.OnEnter();

            // The lookup repeats on every entry. Subclasses must call base.OnEnter before touching
            // Presenter.
            Presenter = Object.FindObjectOfType<PresentationTutorial>();
            Subscribe();
        }

        public override void OnExit()
        {
            base.OnExit();
            Unsubscribe();
        }

        protected virtual void Subscribe()
        {
        }

        protected virtual void Unsubscribe()
        {
        }
    }
}
