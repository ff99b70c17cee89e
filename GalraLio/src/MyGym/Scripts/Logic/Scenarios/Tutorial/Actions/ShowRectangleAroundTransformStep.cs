/*
 * Highlights a UI element by passing its RectTransform to the presenter on enter, together with an
 * offset and a visibility flag, and hides the rectangle on exit. This step supplies no size.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace  GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowRectangleAroundTransformStep : TutorialStep
    {
        public FsmGameObject obj;
        public FsmBool isRectVisible;
        public FsmVector2 rectOffset;

        public override void OnEnter()
        {
            base.OnEnter();
            Presenter.ShowRectAt(obj.Value.GetComponent<RectTransform>(), 
                rectOffset.Value, isRectVisible.Value);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideRect();
        }
    }
}
