using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// Finds the actor of a character by its id; null when it has none.
    /// </summary>
    public interface IActorsProvider
    {
        ICharacterActor GetCharacterActorBy(int id);
    }
}
