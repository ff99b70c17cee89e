/*
 * Shared flag recording whether the global view is currently enabled.
 */
namespace GalraLio.MyGym.View.CameraHelpers
{
    public class GlobalViewData
    {
        public bool IsGlobalViewEnabled { get; set; }

        public GlobalViewData()
        {

        }
    }
}
