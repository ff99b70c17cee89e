/*
 * Base response whose success depends only on GenericStatus. ErrorCode is that status cast to int.
 */
namespace GalraLio.MyGym.Core.Network.Requests
{
    public class ApiResponse
    {
        public GenericNetworkStatus GenericStatus { get; set; }

        public virtual bool IsOk => GenericStatus == GenericNetworkStatus.OK;

        public virtual int ErrorCode => (int)GenericStatus;

        public bool HasGenericErrors => GenericStatus != GenericNetworkStatus.OK;
    }
}
