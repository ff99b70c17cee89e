/*
 * Integer signal carrying an equipment id, dispatched and received by FriendRepairPanelViewModel
 * for each repair step.
 */
namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class RepairStepSignal : strange.extensions.signal.impl.Signal<int>
    {
    
    }
}
