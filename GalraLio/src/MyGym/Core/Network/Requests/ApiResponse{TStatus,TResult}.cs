/*
 * Adds a typed Result payload to ApiResponse<TStatus> for a status type TStatus.
 */
namespace GalraLio.MyGym.Core.Network.Requests
{
    public class ApiResponse<TStatus, TResult> : ApiResponse<TStatus> where TStatus : struct
    {
        public TResult Result { get; set; }
    }
}
