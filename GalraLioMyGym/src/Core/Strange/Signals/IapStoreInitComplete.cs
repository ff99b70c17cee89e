/*
 * Signal carrying one bool argument to listeners when dispatched.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class IapStoreInitComplete : Signal<bool> { }
}
