namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Result of downloading the player's saved profile.
    /// The generic outcomes keep the values of GenericNetworkStatus, so a generic status casts to
    /// this enum and back unchanged; the request's own outcomes start at 100.
    /// </summary>
    public enum GetProfileDataStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NotInitialized = (int)GenericNetworkStatus.NotInitialized,
        InvalidResponse = (int)GenericNetworkStatus.InvalidResponse,
        NotFound = 100,
        FileIOError = 101,
    }
}
