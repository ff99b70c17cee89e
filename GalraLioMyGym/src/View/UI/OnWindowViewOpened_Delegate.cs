/*
 * Callback that receives both the type and the view instance of an opened window.
 */
namespace GalraLio.MyGym.View.UI {
    using Base;

    public delegate void OnWindowViewOpened_Delegate(WindowType type, UIBaseView wnd);
}
