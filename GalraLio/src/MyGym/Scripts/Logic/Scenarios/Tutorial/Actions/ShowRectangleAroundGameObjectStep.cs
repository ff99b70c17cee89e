/*
 * Draws a highlight rectangle on enter, sized and offset by the FSM values, around a game object's
 * IWorldPositionProvider, and removes it on exit. The rectangle may be drawn invisibly. Unlike the
 * arrow steps, the component is read once, on enter.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI.OverheadUI;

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
            Presenter.ShowRectAt(obj.Value.GetComponent<IWorldPositionProvider>(),
                rectSize.Value, rectOffset.Value, isRectVisible.Value);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideRect();
        }
    }
}
