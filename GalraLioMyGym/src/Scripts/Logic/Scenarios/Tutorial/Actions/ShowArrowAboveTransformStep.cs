/*
 * Tutorial step that shows the presenter's arrow for this FSM over the object's transform, with a
 * screen shift and rotation. It finishes at once and hides that arrow on exit.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowArrowAboveTransformStep : TutorialStep
    {
        public FsmGameObject obj;
        public FsmVector3 screenPositionShift;
        public FsmVector3 rotation;

        public override void OnEnter()
        {
            base.OnEnter();
            // The same Fsm is passed to HideArrow on exit, pairing the show and hide calls for
            // this step.
            Presenter.ShowArrow(Fsm, () => obj.Value.transform, screenPositionShift.Value, rotation.Value);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideArrow(Fsm);
        }
    }
}
