/*
 * Signal carrying a GameState value as its only argument.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SwitchGameState : Signal<GameState>
    {
    }
}
