namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Result of sending the player's social friends (linking a social network) to the server.
    /// The generic outcomes keep the values of GenericNetworkStatus, so a generic status casts to
    /// this enum and back unchanged; the request's own outcomes start at 100.
    /// </summary>
    public enum SendFriendsStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        Conflict = 100,
        AnotherIDUsed = 101,
    }
}
