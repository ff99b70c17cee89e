/*
 * A drag mode that moves one UI draggable with the finger. The constructor turns the start touch
 * into a world point on the draggable's canvas through the UI camera, keeps the offset StartDrag
 * returns, and signals touch down. Each drag event then moves the draggable using that offset and
 * the goal under the finger. A touch up, on the world or on the UI, finishes on the goal under the
 * finger and reports the mode complete.
 */
using GalraLio.Shared.Views.UI;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Controllers.Modes;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.Utils;
using Galralio.Base.Utils;
using Object = UnityEngine.Object;
using TouchUtils = Galralio.Base.Utils.TouchUtils;

namespace Galralio.FairyChef.Controllers.Modes
{
    public class DraggingUiElementMode : DragMode
    {
        private readonly IUiDraggable draggable;
        private readonly Canvas canvas;
        private readonly Vector3 offset;
        private readonly Vector3 startPostion;
        private readonly Camera camera;

        public DraggingUiElementMode(IUiDraggable draggable, Gesture startGesture)
        {
            this.draggable = draggable;
            camera = CameraController.instance.UiCamera;
            canvas = draggable.GetCanvas();

            var startPosition = startGesture.ToWorldPointOnCanvas(canvas, camera);
            offset = draggable.StartDrag(startPosition); 
            this.draggable.OnTouchDown();
        }

        public override void OnDrag(Gesture gesture)
        {
            Drag(gesture);
        }

        public override void OnOverUiElement(Gesture gesture)
        {
            Drag(gesture);
        }

        private void Drag(Gesture gesture)
        {
            // OnOverUiElement also routes here, so only gestures of type On_Drag move the element.
            if (gesture.type != EasyTouch.EvtType.On_Drag)
            {
                return;
            }
            var uiGoal = CheckUiGoal(gesture);
            draggable.MoveTo(gesture.ToWorldPointOnCanvas(canvas, camera), offset, uiGoal); 
        }

        private void Finish(Gesture gesture)
        {
            draggable.OnTouchUp();
            draggable.FinishDrag(CheckUiGoal(gesture)); 
            FireDragModeComplete();
        }
        
        private IUiDragGoal CheckUiGoal(Gesture gesture)
        {
            // A goal found by the UI raycast wins; otherwise TouchUtils searches through the touch
            // point.
            var raycastedGoal = gesture.position.GetComponentInUi<IUiDragGoal>();
            if (raycastedGoal != null)
            {
                return raycastedGoal;
            }
	        return TouchUtils.GetTouchedThroughComponent<IUiDragGoal> (gesture.position);
        }

        public override void Abort()
        {
            // Reports completion without calling OnTouchUp or FinishDrag on the draggable.
            base.Abort();
            FireDragModeComplete();
        }

        public override void OnTouchUp(Gesture gesture)
        {
            Finish(gesture);
        }

        public override void OnUiTouchUp(Gesture gesture)
        {
            Finish(gesture);
        }
    }
}
