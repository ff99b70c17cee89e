/*
 * Callback that receives the WindowType of a closed window.
 */
namespace GalraLio.MyGym.View.UI {
    public delegate void OnWindowClose_Delegate(WindowType type);
}
