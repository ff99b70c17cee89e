namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Result of asking the server for the player's friends.
    /// The generic outcomes keep the values of GenericNetworkStatus, so a generic status casts to
    /// this enum and back unchanged; the request's own outcomes start at 100.
    /// </summary>
    public enum GetFriendsStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NotInitialized = (int)GenericNetworkStatus.NotInitialized,
        NotExists = 100,
    }
}
