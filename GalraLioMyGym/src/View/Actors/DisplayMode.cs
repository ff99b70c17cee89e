namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// How much of an actor its room shows: nothing, the actor alone, or the actor with its
    /// overhead UI (the room is active).
    /// </summary>
    public enum DisplayMode
    {
        Hidden,
        OnlyBase,
        Full,
    }
}
