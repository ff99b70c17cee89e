/*
 * Choices for what a click on a dialog's background does: pass through, block, or act as Ok or
 * Cancel.
 */
namespace GalraLio.MyGym.View.UI.Windows.Dialogs {
    public enum BackgroundClickAction {
        ClickThrough,
        Block,
        Ok,
        Cancel,
    }
}
