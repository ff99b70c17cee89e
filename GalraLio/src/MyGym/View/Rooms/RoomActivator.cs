/*
 * Keeps a room view hidden while the global view is on and remembers the state to return to.
 * Turning the global view on stores View.isActivated and hides the view, and turning it off
 * restores the stored state. SetActiveState records each request but applies it only while the
 * global view is off.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.CameraHelpers;

namespace GalraLio.MyGym.View.Rooms
{
    public class RoomActivator : IRoomActivator
    {
        private bool isActiveBehindGlobalView;

        /// <summary>
        /// Must be assigned before SwitchGlobalViewSignal dispatches or SetActiveState is called.
        /// </summary>
        public RoomView View { get; set; }
        [Inject] public GlobalViewData GlobalViewData { get; set; }
        [Inject] public SwitchGlobalViewSignal SwitchGlobalViewSignal { get; set; }

        [PostConstruct]
        public void Init()
        {
            SwitchGlobalViewSignal.AddListener(OnGlobalViewSwitched);
        }

        private void OnGlobalViewSwitched(bool isGlobalViewEnabled)
        {
            if (isGlobalViewEnabled)
            {
                isActiveBehindGlobalView = View.isActivated;
                View.SetActiveState(false);
            }
            else
            {
                View.SetActiveState(isActiveBehindGlobalView);
            }
        }

        public void SetActiveState(bool active)
        {
            isActiveBehindGlobalView = active;

            if (!GlobalViewData.IsGlobalViewEnabled)
            {
                View.SetActiveState(active);
            }
        }
    }
}
