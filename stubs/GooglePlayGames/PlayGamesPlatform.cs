// Stand-in for Google Play Games services (GooglePlayGames and GooglePlayGames.BasicApi): a sign-in
// stand-in that signs in one made-up local user when asked; scores and achievement progress are
// kept in memory and logged.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();

        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesLocalUser
    {
        public bool authenticated { get; internal set; }
        public string id { get { return authenticated ? PlayGamesPlatform.LocalUserId : string.Empty; } }
        public string userName { get { return authenticated ? PlayGamesPlatform.LocalUserName : string.Empty; } }
    }

    public class PlayGamesPlatform
    {
        internal const string LocalUserId = "g-local-player-0001";
        internal const string LocalUserName = "Local Player";

        static PlayGamesPlatform instance;
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null) instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate() { return Instance; }

        public PlayGamesLocalUser localUser { get { return user; } }

        /// <summary>Signs in the made-up local user and reports success.</summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            // Sign-in always succeeds with no UI and silent is ignored; the real platform can
            // fail, and a silent attempt there never shows UI.
            user.authenticated = true;
            Console.WriteLine("[GooglePlayGames] signed in " + LocalUserName + " (" + LocalUserId + ")");
            if (callback != null) callback(true);
        }

        public void Authenticate(Action<bool> callback) { Authenticate(callback, false); }

        public void SignOut() { user.authenticated = false; }

        public string GetUserId() { return user.id; }
        public string GetUserDisplayName() { return user.userName; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                long old;
                // The higher score is kept whatever the board's sort order, and nothing is sent to
                // the service.
                if (!scores.TryGetValue(board, out old) || score > old) scores[board] = score;
                Console.WriteLine("[GooglePlayGames] score " + score + " on " + board);
            }
            if (callback != null) callback(ok);
        }

        public void ReportProgress(string achievementID, double progressPercents, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                double old;
                if (!progress.TryGetValue(achievementID, out old) || progressPercents > old) progress[achievementID] = progressPercents;
                Console.WriteLine("[GooglePlayGames] achievement " + achievementID + " at " + progressPercents + "%");
            }
            if (callback != null) callback(ok);
        }
    }
}
