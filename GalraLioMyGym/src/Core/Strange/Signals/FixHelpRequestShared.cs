/*
 * Signal with no argument that simply notifies its listeners when dispatched.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class FixHelpRequestShared : Signal { }
}
