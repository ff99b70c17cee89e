/*
 * Points the tutorial arrow at a game object's transform on enter, with the FSM screen shift and
 * rotation, and hides it on exit. The transform is read through a lambda whenever the presenter
 * calls it.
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
            Presenter.ShowArrow(Fsm, () => obj.Value.transform,
                screenPositionShift.Value, rotation.Value);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideArrow(Fsm);
        }
    }
}
