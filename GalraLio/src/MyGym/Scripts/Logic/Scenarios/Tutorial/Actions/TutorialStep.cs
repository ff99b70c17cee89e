/*
 * Base class for the tutorial FSM actions. On enter it finds the scene's PresentationTutorial and
 * stores it in Presenter, then calls Subscribe; on exit it calls Unsubscribe. Subclasses override
 * these hooks to attach and detach their event handlers.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.ExtensionsUnity;
using GalraLio.MyGym.Core.Strange.PlayMaker;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    [ActionCategory("My Gym Tutorial"),]
    public class TutorialStep : InjectableFsmStateAction
    {
        protected PresentationTutorial Presenter;

        public override void OnEnter()
        {
            base.OnEnter();
            // Presenter is looked up on every enter, so subclasses must call base.OnEnter before
            // they use it.
            Presenter = Object.FindObjectOfType<PresentationTutorial>();
            Subscribe();
        }

        public override void OnExit()
        {
            base.OnExit();
            
            Unsubscribe();
        }

        protected virtual void Subscribe() { }
        protected virtual void Unsubscribe() { }
    }
}
