/*
 * Signal that passes a single bool flag to its listeners.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;

    public class QuitFromApp : Signal<bool>
    {
    }
}
