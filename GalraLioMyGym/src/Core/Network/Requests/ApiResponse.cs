using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class ApiResponse
    {
        public bool IsNewestApi { get; set; }

        /// <summary>
        /// Basic status for all responses.
        /// </summary>
        public GenericNetworkStatus GenericStatus { get; set; }

        /// <summary>
        /// Only the generic network status counts here; subclasses add their own status.
        /// </summary>
        public virtual bool IsOk => GenericStatus == GenericNetworkStatus.OK;

        public virtual int ErrorCode => (int) GenericStatus;

        /// <summary>
        /// If response has generic errors - you should probably check yourself again, and don't ask to retry again
        /// that much, since request was sent and... without app update it stays the same or some bool value changed.
        /// </summary>
        public bool HasGenericErrors => GenericStatus != GenericNetworkStatus.OK;
    }

    /// <summary>
    /// Api response without parsed result, but with request custom status.
    /// Request's Status will generate an informative warning response to read in UI as soon as we can predict it.
    /// </summary>
    public class ApiResponse<TStatus> : ApiResponse where TStatus : struct
    {
        public TStatus Status { get; set; }

        /// <summary>
        /// Casts TStatus through object to GenericResponseStatus, so this only works when TStatus
        /// is that enum; other enum types throw an invalid cast.
        /// </summary>
        public override bool IsOk => base.IsOk && (GenericResponseStatus) (object) Status == GenericResponseStatus.Ok;

        public override int ErrorCode
        {
            get
            {
                if (IsOk)
                {
                    // Logged rather than thrown; the generic or custom code is still returned.
                    Debug.LogError("Response valid, no error code");
                }

                // Network-level failures take priority over the request's own status.
                if (GenericStatus != GenericNetworkStatus.OK)
                {
                    return (int) GenericStatus;
                }

                return (int) (object) Status;
            }
        }
    }

    /// <summary>
    /// Api response with parsed result and user status for the request.
    /// </summary>
    public class ApiResponse<TStatus, TResult> : ApiResponse<TStatus> where TStatus : struct
    {
        public TResult Result { get; set; }
    }
}
