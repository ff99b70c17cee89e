/*
 * Opens the LevelUp window, waits about 200 ms, and then dispatches a hide request. The command
 * stays retained throughout, so a sequence continues only after the hide.
 */
using System.Threading.Tasks;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;

namespace Strange.Commands.Technical
{
    public class PrewarmParticlesCommand : Command
    {
        [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }
        [Inject] public WindowHideRequest WindowHideRequest { get; set; }

        public override async void Execute()
        {
            Retain();
            WindowRequestSignal.Dispatch(WindowTypes.LevelUp);
            await Task.Delay(200);
            WindowHideRequest.Dispatch();
            Release();
        }
    }
}
