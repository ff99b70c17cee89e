/*
 * Social network states, ordered from Unavailable through LoggedOut to LoggedIn.
 */
namespace GalraLio.MyGym.Core.SocialAPI
{
    public enum NetworkState
    {
        Unavailable,
        LoggedOut,
        LoggedIn
    }
}
