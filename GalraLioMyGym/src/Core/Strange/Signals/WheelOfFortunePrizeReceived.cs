/*
 * Signal that carries the Reward LogicWheelOfFortune has just granted for a wheel spin.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class WheelOfFortunePrizeReceived : Signal<Reward>
    {
        
    }
}
