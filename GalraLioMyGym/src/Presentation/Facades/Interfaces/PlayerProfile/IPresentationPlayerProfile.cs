using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile
{
    /// <summary>
    /// The player profile presenter as its logic holds it; the logic asks nothing of it beyond
    /// the subscription.
    /// </summary>
    public interface IPresentationPlayerProfile : IPresenter<ILogicPlayerProfile, IPresentationPlayerProfile>, Providers.IPlayerProfileInteractionProvider
    {
    }
}
