namespace GalraLio.MyGym.Core.Social
{
    /// <summary>
    /// Sign-in state of one social network, from not yet set up to signed in with its data synced.
    /// </summary>
    public enum SocialNetworkState
    {
        Unitialized,
        LoggedOut,
        LoggedIn,
        Syncing,
        LoggedInAndSynced
    }
}
