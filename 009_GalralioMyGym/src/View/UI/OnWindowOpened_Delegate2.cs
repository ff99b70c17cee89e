namespace GalraLio.MyGym.View.UI {
    using Base;

    /// <summary>
    /// Passes both the type and the opened view instance.
    /// </summary>
    public delegate void OnWindowOpened_Delegate2(WindowType type, UIBaseView wnd);
}
