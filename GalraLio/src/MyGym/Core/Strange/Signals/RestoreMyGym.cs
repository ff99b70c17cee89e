/*
 * Parameterless StrangeIoC signal with no payload, bound and dispatched like the others.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;

    public class RestoreMyGym : Signal
    {
    }
}
