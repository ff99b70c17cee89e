/*
 * An empty StrangeIoC signal type, tagged with Implements, that carries no payload.
 */
using GalraLio.MyGym.Core.Strange.Signals;


namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class BackButtonClicked : strange.extensions.signal.impl.Signal 
    {
    }
}
