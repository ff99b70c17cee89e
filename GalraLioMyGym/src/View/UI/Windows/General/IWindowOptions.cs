namespace GalraLio.MyGym.View.UI.Windows.General
{
    /// <summary>
    /// Marker for the options a window is opened with; each window casts them to its own type.
    /// </summary>
    public interface IWindowOptions
    {
    }
}
