/*
 * A generic command that dispatches the injected signal of type T, so any payload-free signal can
 * run as a step in a command binding.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace GalraLio.Shared.Strange
{
    public class SignalWrapper<T> : Command
        where T : Signal
    {
        [Inject]
        public T Signal { get; set; }

        public override void Execute()
        {
            var signal = Signal;
            signal.Dispatch();
        }
    }
}
