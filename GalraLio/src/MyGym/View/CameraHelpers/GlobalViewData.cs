/*
 * Holds the global-view flag that RoomActivator reads in SetActiveState.
 */
namespace GalraLio.MyGym.View.CameraHelpers
{
    public class GlobalViewData
    {
        public bool IsGlobalViewEnabled { get; set; }
    }
}
