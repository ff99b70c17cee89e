/*
 * Signal with no argument that only invokes its listeners when dispatched.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class RefreshMessages : Signal { }
}
