/*
 * Parameterless StrangeIoC signal; dispatching it notifies each listener without a payload.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;
    
    public class     ReloadGameCompletely : Signal
    {
    }
}
