/*
 * Sends FinishEvent when the switch-to-another-gym signal arrives, for whichever player it
 * carries.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForGymSwitchStep : WaitForSignalStep<SwitchToAnotherGym, Player>
    {
        protected override void OnSignal(Player k)
        {
            Fsm.Event(FinishEvent);
        }
    }
}
