/*
 * A signal scheduler that gets its coroutine provider through property injection.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Strange.Entities {
    
    public class GameSignalsScheduler : SignalScheduler {
        
        [Inject]
        public override ICoroutineProvider Coroutiner { get; set; }
    }
}
