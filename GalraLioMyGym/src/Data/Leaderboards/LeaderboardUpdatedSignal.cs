/*
 * Signal dispatching one LeaderboardData to listeners, registered through the Implements
 * attribute.
 */
using Newtonsoft.Json;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Data.Leaderboards;

namespace GalraLio.MyGym.Data.Leaderboards
{
    [Implements]
    public class LeaderboardUpdatedSignal : Signal<LeaderboardData> { }
}
