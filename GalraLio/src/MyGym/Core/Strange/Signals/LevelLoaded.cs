/*
 * Signal that passes a single int payload to its listeners.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;

    [Implements]
    public class LevelLoaded : Signal<int>
    {
    }
}
