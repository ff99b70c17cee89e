namespace GalraLio.Shared.Views.UI
{
    /// <summary>
    /// Marks a UI element (or scene object) that a dragged UI item can be dropped on or moved
    /// over; the draggable and the painting modes receive it while dragging.
    /// </summary>
    public interface IUiDragGoal
    {
    }
}
