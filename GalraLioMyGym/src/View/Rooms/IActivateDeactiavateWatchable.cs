namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// Marks objects whose activation and deactivation others follow (the rooms).
    /// </summary>
    public interface IActivateDeactiavateWatchable
    {
    }
}
