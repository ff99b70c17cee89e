namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Marks components that take part in a fruit tree's events; no event is sent to them yet.
    /// </summary>
    public interface IFruitTreeActorEvents
    {
    }
}
