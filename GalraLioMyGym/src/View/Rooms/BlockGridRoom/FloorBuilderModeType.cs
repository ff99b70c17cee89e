namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    /// <summary>
    /// How the floor builder lays tiles; Instant sets each tile at once.
    /// </summary>
    public enum FloorBuilderModeType
    {
        Instant,
    }
}
