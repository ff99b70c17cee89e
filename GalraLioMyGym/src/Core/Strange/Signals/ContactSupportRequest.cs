/*
 * Signal whose single argument is a SupportRequest passed to listeners.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ContactSupportRequest : Signal<SupportRequest> { }
}
