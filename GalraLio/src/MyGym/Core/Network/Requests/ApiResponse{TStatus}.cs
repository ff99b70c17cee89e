/*
 * Adds a typed status to a base response. Success needs both the base check and a Status equal to
 * GenericResponseStatus.Ok after unboxing.
 */
namespace GalraLio.MyGym.Core.Network.Requests
{
    using Shared;
    using UnityEngine;

    public class ApiResponse<TStatus> : ApiResponse where TStatus : struct
    {
        public ApiResponse(){}

        public TStatus Status { get; set; }

        public override bool IsOk => base.IsOk && (GenericResponseStatus) (object) Status == GenericResponseStatus.Ok;

        public override int ErrorCode
        {
            get
            {
                if (IsOk)
                {
                    Debug.LogError("Response valid, no error code");
                }

                // A transport-level failure takes precedence; otherwise the typed Status is
                // returned as an int.
                if (GenericStatus != GenericNetworkStatus.OK)
                {
                    return (int) GenericStatus;
                }

                return (int) (object) Status;
            }
        }
    }
}
