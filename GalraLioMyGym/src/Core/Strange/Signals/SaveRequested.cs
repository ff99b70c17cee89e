/*
 * Signal carrying a SaveType value as its only argument.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Core.Saves;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SaveRequested : Signal<SaveType>
    {
    }
}
