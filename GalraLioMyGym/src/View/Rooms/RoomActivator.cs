using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// Allows to activate/deactivate room from code, taking the global view logic into account (it deactivates when global view is switched on and reverts back state when global view is switched off)
    /// </summary>
    public class RoomActivator : IRoomActivator
    {
        /// <summary>
        /// Must be set before the signal fires or SetActiveState is called; both dereference it.
        /// </summary>
        public RoomView View { get; set; }

        [Inject]
        public GlobalViewData GlobalViewData { get; set; }
        
        [Inject]
        public SwitchGlobalViewSignal SwitchGlobalViewSignal { get; set; }

        /// <summary>
        /// The state the room should return to when global view closes.
        /// </summary>
        private bool isActiveBehindGlobalView;

        [PostConstruct]
        public void Init()
        {
            // Listener is added once and never removed here, so this object lives as long as the
            // signal's listener list.
            SwitchGlobalViewSignal.AddListener(OnGlobalViewSwitched);
        }

        private void OnGlobalViewSwitched(bool isGlobalViewEnabled)
        {
            if (isGlobalViewEnabled)
            {
                // Captures the view's state at the moment global view opens, overwriting any
                // earlier value.
                isActiveBehindGlobalView = View.IsActivated;
                View.SetActiveState(false);
            }
            else
            {
                // Restores what was either captured on entry or requested through SetActiveState
                // while global view was on.
                View.SetActiveState(isActiveBehindGlobalView);
            }
        }

        public void SetActiveState(bool active)
        {
            // Store the active state because of global scene view:
            // If global view mode is enabled, we need to deactivate the room,
            // but onece it is disabled we want to restore it back to the proper value
            isActiveBehindGlobalView = active;

            // Skip activation in global view mode, room must be deactivated
            if (!GlobalViewData.IsGlobalViewEnabled)
            {
                View.SetActiveState(active);
            }
        }
    }
}
