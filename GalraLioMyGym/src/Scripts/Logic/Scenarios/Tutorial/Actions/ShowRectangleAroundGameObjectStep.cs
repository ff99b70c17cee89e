/*
 * Tutorial step that shows the presenter's rectangle at the object's IWorldPositionProvider with
 * the given size, offset and visibility. It finishes at once and hides the rectangle on exit.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowRectangleAroundGameObjectStep : TutorialStep
    {
        public FsmGameObject obj;
        public FsmVector2 rectSize;
        public FsmVector2 rectOffset;
        public FsmBool isRectVisible;

        public override void OnEnter()
        {
            base.OnEnter();
            // The component is looked up once here, unlike the arrow steps, which pass a lambda.
            Presenter.ShowRectAt(obj.Value.GetComponent<IWorldPositionProvider>(), rectSize.Value, rectOffset.Value, isRectVisible.Value);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideRect();
        }
    }
}
