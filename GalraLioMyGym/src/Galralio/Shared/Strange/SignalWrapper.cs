/*
 * Command that dispatches an injected signal of type T with no arguments, so any Signal type can
 * be run as a command.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace GalraLio.Shared.Strange
{
    public class SignalWrapper<T> : Command where T : Signal
    {
        [Inject]
        public T Signal { get; set; }

        public override void Execute()
        {
            Signal.Dispatch();
        }
    }
}
