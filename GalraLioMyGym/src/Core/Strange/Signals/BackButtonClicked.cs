/*
 * Parameterless StrangeIoC signal for a back button click, marked [Implements].
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class BackButtonClicked : Signal
    {
        
    }
}
