namespace GalraLio.MyGym.View.UI {
    /// <summary>
    /// Carries only flags, so a listener cannot tell which window opened; use
    /// OnWindowViewOpened_Delegate for that.
    /// </summary>
    public delegate void OnWindowOpened_Delegate(bool isModal, bool hideOverheadUI);
}
