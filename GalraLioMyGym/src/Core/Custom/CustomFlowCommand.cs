/*
 * Moves the flow forward for one info string. A start key launches its module's signal once, and
 * only if no module matched by that module's guard is still not ready. A release key marks its
 * module ready, then starts each module not yet started whose guard names it, provided all the
 * modules that guard names are ready. When every module is ready, the release signal is
 * dispatched.
 */
using System.Linq;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Custom
{
    public class CustomFlowCommand : Command
    {
        [Inject]
        public string Info { get; set; }

        [Inject]
        public CustomFlowBinder FlowBinder { get; set; }

        public override void Execute()
        {
            var emitterModule = FlowBinder.GetModule(Info);
            if (emitterModule == null) return;
            if (emitterModule.StartKey.Equals(Info))
            {
                // HasStart stops a module from starting twice, whether the trigger is its own
                // start key or a guard module finishing.
                if (emitterModule.HasStart) return;

                var modules = FlowBinder.Modules.Where(mod => !mod.Value.Ready && emitterModule.IsSet(mod.Value.Id));
                if (modules.Any()) return;

                emitterModule.HasStart = true;
                var signal = injectionBinder.GetInstance(emitterModule.Emitter) as Signal;
                signal?.Dispatch();
                return;
            }

            // A repeated release for a module that is already ready is ignored, so its dependants
            // and the release signal are not triggered again.
            if (emitterModule.Ready) return;
            emitterModule.Ready = true;
            // A waiting module starts only once every module named by its guard bits is ready.
            var set = FlowBinder.Modules.Where(entry => entry.Value.IsSet(emitterModule.Id) && !entry.Value.HasStart);
            foreach (var item in set)
            {
                var nextModule = item.Value;
                if (!FlowBinder.Modules.Any(entry => nextModule.IsSet(entry.Value.Id) && !entry.Value.Ready))
                {
                    nextModule.HasStart = true;
                    var signal = injectionBinder.GetInstance(nextModule.Emitter) as Signal;
                    signal?.Dispatch();
                }
            }

            if (FlowBinder.Modules.All(entry => entry.Value.Ready) && FlowBinder.releaseEmitterType != null)
                (injectionBinder.GetInstance(FlowBinder.releaseEmitterType) as Signal)?.Dispatch();
        }
    }
}
