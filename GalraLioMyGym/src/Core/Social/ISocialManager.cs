using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Social.Networks;

namespace GalraLio.MyGym.Core.Social
{
    /// <summary>
    /// The social networks the game can sign in to (see SocialManager).
    /// </summary>
    public interface ISocialManager
    {
        bool IsInitialized { get; }

        Task InitializeAsync();

        SocialNetwork Get<T>() where T : SocialNetwork;

        SocialNetwork Get(SocialNetworkType type);

        List<SocialNetwork> GetAll(Predicate<SocialNetwork> rule, bool onlyLoggedIn = true);

        List<SocialNetwork> GetAll();

        void SignOutEveryWhere();
    }

    /// <summary>
    /// Gives the social networks of the platform the game runs on.
    /// </summary>
    public interface ISocialNetworksProvider
    {
        IEnumerable<SocialNetwork> Networks { get; }
    }
}
