/*
 * A Strange command that opens a LevelUp window, waits 200 milliseconds, and then dispatches a
 * window hide request with no argument.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GameSceneLoaded = GalraLio.MyGym.Core.Strange.Signals.GameSceneLoaded;
using WindowHideRequest = GalraLio.MyGym.Core.Strange.Signals.WindowHideRequest;
using WindowRequestSignal = GalraLio.MyGym.Core.Strange.Signals.WindowRequestSignal;

namespace Strange.Commands.Technical
{
    public class PrewarmParticlesCommand:strange.extensions.command.impl.Command
    {
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        
        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }
        
        public async override void Execute()
        {
            // Retain keeps the command from finishing when Execute returns at the await. Release
            // after the hide request ends it.
            Retain();
            WindowRequestSignal.Dispatch(new LevelUp());
            
            await Task.Delay(200);
            
            WindowHideRequest.Dispatch();
            Release();
        }
    }
}
