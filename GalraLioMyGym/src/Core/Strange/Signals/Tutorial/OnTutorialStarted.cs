/*
 * Parameterless signal, registered through the Implements attribute, that only notifies listeners.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;

namespace GalraLio.MyGym.Core.Strange.Signals.Tutorial
{
    [Implements]
    public sealed class OnTutorialStarted : Signal
    {
        
    }
}
