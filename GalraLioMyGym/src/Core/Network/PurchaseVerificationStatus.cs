namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Result of the server check of an in-app purchase receipt.
    /// The generic outcomes keep the values of GenericNetworkStatus, so a generic status casts to
    /// this enum and back unchanged; the request's own outcomes start at 100.
    /// </summary>
    public enum PurchaseVerificationStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        VerificationFailed = 100,
        CannotPerformVerification = 101,
    }
}
