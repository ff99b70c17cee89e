/*
 * Sealed signal with no argument, tagged Implements with StrangeSignalBinder for binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Strange.Signals.Tutorial
{
    [Implements(typeof(StrangeSignalBinder))]
    public sealed class OnTutorialFinished : Signal
    { }
}
