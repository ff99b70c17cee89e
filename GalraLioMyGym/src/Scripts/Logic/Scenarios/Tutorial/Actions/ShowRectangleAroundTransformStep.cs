/*
 * Tutorial step that shows the presenter's rectangle around the object's RectTransform with an
 * offset and visibility flag. It finishes at once and hides it on exit.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowRectangleAroundTransformStep : TutorialStep
    {
        public FsmGameObject obj;
        public FsmBool isRectVisible;
        public FsmVector2 rectOffset;


        public override void OnEnter()
        {
            base.OnEnter();
            // This overload takes the RectTransform and no size argument, unlike the
            // IWorldPositionProvider variant.
            Presenter.ShowRectAt(obj.Value.GetComponent<RectTransform>(), rectOffset.Value, isRectVisible.Value);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideRect();
        }
    }
}
