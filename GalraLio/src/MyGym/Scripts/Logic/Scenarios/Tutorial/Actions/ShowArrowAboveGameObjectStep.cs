/*
 * Points the tutorial arrow at a game object's IWorldPositionProvider on enter, with the FSM
 * screen shift and rotation, and hides it on exit.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI.OverheadUI;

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
            // The lambda defers the GetComponent lookup until the presenter calls it.
            Presenter.ShowArrow(Fsm, () => obj.Value.GetComponent<IWorldPositionProvider>(),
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
