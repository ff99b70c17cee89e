/*
 * Tutorial step that shows the presenter's arrow for this FSM over the object's
 * IWorldPositionProvider, with a screen shift and rotation. It finishes at once and hides the
 * arrow for the same FSM on exit.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowArrowAboveGameObjectStep : TutorialStep
    {
        public FsmGameObject obj;
        public FsmVector3 screenPositionShift;
        public FsmVector3 rotation;

        public override void OnEnter()
        {
            base.OnEnter();
            // The target is passed as a lambda, so GetComponent runs whenever the presenter
            // invokes it, not at this line.
            Presenter.ShowArrow(Fsm, () => obj.Value.GetComponent<IWorldPositionProvider>(), screenPositionShift.Value, rotation.Value);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideArrow(Fsm);
        }
    }
}
