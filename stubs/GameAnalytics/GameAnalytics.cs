// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): initialisation only, logged to the
// console; nothing is sent anywhere.
using System;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static bool Initialized { get; private set; }

        public static void Initialize(string gameKey, string secretKey)
        {
            Initialized = true;
            Console.WriteLine("[GameAnalytics] initialized (game key " + (string.IsNullOrEmpty(gameKey) ? "<none>" : "set") + ")");
        }
    }
}
