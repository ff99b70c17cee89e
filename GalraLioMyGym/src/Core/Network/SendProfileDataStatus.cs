namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Result of uploading the player's saved profile.
    /// The generic outcomes keep the values of GenericNetworkStatus, so a generic status casts to
    /// this enum and back unchanged; the request's own outcomes start at 100.
    /// </summary>
    public enum SendProfileDataStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NotInitialized = (int)GenericNetworkStatus.NotInitialized,
        NotFound = 100,
        Conflict = 101,
        FileIOError = 102,
    }
}
