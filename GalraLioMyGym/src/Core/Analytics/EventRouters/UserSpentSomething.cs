/*
 * Signals carrying currency, amount and item info, plus an in-app flag for gains.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Analytics.EventRouters
{
    public class UserSpentSomething : Signal<string, int, SpendingInfo>{}
    public class UserGainedSomething : Signal<string, int, SpendingInfo, bool>{}
}
