/*
 * Signal carrying a string argument, tagged Implements with StrangeSignalBinder for binding.
 */
using strange.extensions.signal.impl;
using System;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Strange.Signals.Tutorial
{
    [Implements(typeof(StrangeSignalBinder))]
    public class ForceTutorialStart : Signal<String>
    { }
}
