/*
 * Google Play Games network with startup auto-login, scores and achievements. Initialization
 * activates the Play Games platform with a default configuration. Login, user data and reporting
 * then go through PlayGamesPlatform.Instance.
 */
using System;
using System.Threading.Tasks;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
    public class GooglePlayNetwork : AutoLoginSocialNetwork
    {
        public override SocialNetworkType Type => SocialNetworkType.GooglePlay;
        public override bool SupportsScores => true;
        public override bool SupportsAchievements => true;

        protected override Task<bool> InitializeInternalAsync()
        {
            var configuration = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(configuration);

            PlayGamesPlatform.Activate();
            return Task.FromResult(true);
        }

        /// <inheritdoc cref="SocialNetwork.TryLoginAsync"/>
        protected override async Task<bool> TryLoginAsyncInternal(bool silentLogin)
        {
            var instance = PlayGamesPlatform.Instance;
            Debug.Log($"Try to login to Google Play, auth already: {instance.localUser.authenticated}, silent: {silentLogin}");
            if (instance.localUser.authenticated)
            {
                return true;
            }

            var tcs = new TaskCompletionSource<bool>();
            instance.Authenticate(loginSuccess => tcs.SetResult(loginSuccess), silentLogin);

            return await tcs.Task;
        }

        public override void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
            base.SignOut();
        }

        public override async Task<UserData> GetUserDataAsync()
        {
            // Runs the full base login, so a failure here also spends one startup attempt. After a
            // successful login the user is authenticated and the call returns quickly. A failure
            // returns null, which LoginAndSync treats as a reason to abort.
            if (!await TryLoginAsync())
            {
                Debug.Log("GooglePlay: can not fetch user data - login failed");
                return null;
            }

            var platform = PlayGamesPlatform.Instance;

            return new UserData(platform.GetUserId(), platform.GetUserDisplayName());
        }

        /// <summary>
        /// Without an authenticated user the score is dropped quietly instead of throwing as the
        /// base class does; a failed submission is only logged.
        /// </summary>
        public override void ReportScore(long score, string leaderboardId)
        {
            var platform = PlayGamesPlatform.Instance;
            if (!platform.localUser.authenticated)
            {
                return;
            }

            platform.ReportScore(score, leaderboardId, result =>
            {
                if (!result)
                {
                    Debug.LogError($"Failed to submit score {score} to leaderboard '{leaderboardId}'.");
                }
            });
        }

        /// <summary>
        /// Same guard as ReportScore; progressPercents is passed unchanged to ReportProgress, and a
        /// failure is only logged.
        /// </summary>
        public override void ReportAchievement(string achievementId, float progressPercents)
        {
            var platform = PlayGamesPlatform.Instance;
            if (!platform.localUser.authenticated)
            {
                return;
            }

            platform.ReportProgress(achievementId, progressPercents, result =>
            {
                if (!result)
                {
                    Debug.LogError(
                        $"Failed to submit progress ({progressPercents}) for achievement '{achievementId}'.");
                }
            });
        }
    }
}
