namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Result of logging in to the game server.
    /// The generic outcomes keep the values of GenericNetworkStatus, so a generic status casts to
    /// this enum and back unchanged; the request's own outcomes start at 100.
    /// </summary>
    public enum LoginStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NotInitialized = (int)GenericNetworkStatus.NotInitialized,
        ConnectionFailed = (int)GenericNetworkStatus.ConnectionFailed,
        InvalidResponse = (int)GenericNetworkStatus.InvalidResponse,
    }
}
