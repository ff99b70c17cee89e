/*
 * Signal carrying one int argument to its listeners on dispatch.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class FixHelpProvided : Signal<int> { }
}
