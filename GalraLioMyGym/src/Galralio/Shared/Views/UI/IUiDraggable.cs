/*
 * Contract for a UI object dragged on a Canvas: StartDrag takes the touch point and returns a
 * Vector3, MoveTo receives a point, an offset and a drag goal, and FinishDrag takes the final
 * goal.
 */
namespace GalraLio.Shared.Views.UI {
    using UnityEngine;

    public interface IUiDraggable {
        Canvas GetCanvas();
        
        /// <summary>
        /// Returns a Vector3 for the given touch point, which a caller may pass back into MoveTo as
        /// its offset argument.
        /// </summary>
        Vector3 StartDrag(Vector3 point);
        
        void MoveTo(Vector3 pointPosition, Vector3 offset, IUiDragGoal goal);
        
        void FinishDrag(IUiDragGoal goal);

        void OnTouchDown();
        void OnTouchUp();
    }
}
