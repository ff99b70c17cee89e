namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Outcome of a server request at the network level. OK is 1 like GenericResponseStatus.Ok, so
    /// 0 means that no response was read. Negative values tell that no request could be made;
    /// values above OK tell what went wrong with a request that was made. The request-specific
    /// status enums keep these values for their generic outcomes.
    /// </summary>
    public enum GenericNetworkStatus
    {
        ForbiddenInReadOnly = -3,
        NotInitialized = -2,
        NetworkUnavailable = -1,
        OK = 1,
        ConnectionFailed = 2,
        ConnectionError = 3,
        InvalidRequest = 4,
        InvalidResponse = 5,
        ServerSideError = 6,
        ServerMaintenance = 7,
        OutdatedVersion = 8,
        ObsoleteVersion = 9,
        TooHighVersion = 10,
    }
}
