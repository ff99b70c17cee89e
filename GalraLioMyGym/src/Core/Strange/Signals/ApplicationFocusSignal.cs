/*
 * Signal with one bool argument, passed to every listener on dispatch.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ApplicationFocusSignal : Signal<bool>
    { }
}
