/*
 * Signal with a bool argument; ResetAccountCommand dispatches it with false.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class QuitFromApp : Signal<bool>
    { }
}
