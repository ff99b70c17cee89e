namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Gives the time left of a countdown a view shows.
    /// </summary>
    public delegate System.TimeSpan TimerUpdate_delegate();
}
