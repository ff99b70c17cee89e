/*
 * Grants a one-time currency reward on the player's first successful Facebook connection.
 * Initialize subscribes it to the social network state signal. The handler ignores other networks,
 * failed logins and profiles already flagged as connected. Otherwise it adds the balance-table
 * reward, sets the flag, schedules a save for the current frame and logs an analytics event with
 * the player's level and the connection source.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace GalraLio.MyGym.Core.SocialAPI
{
    public class FacebookBonusListener
    {
        [Inject]
        public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }

        [Inject]
        public GalraLio.MyGym.Logic.PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public ISocialManager SocialManager { get; set; }

        public void Initialize()
        {
            SocialNetworkStateChanged.AddListener(OnNetworkStateChanged);
        }

        void OnNetworkStateChanged(NetworkType networkType, LoginResult loginResult)
        {
            if (PlayerProfile.wasFBConnected || networkType != NetworkType.Facebook || loginResult != LoginResult.Success)
                return;

            int seasonExerciseIndex = DataTables.instance.balanceData.Social.facebookConnectReward;
            PlayerProfile.AddFitBucks(seasonExerciseIndex, new Analytics.MoneyInfo("Facebook", "Connection"));
            // The flag is set before the save is scheduled, so the saved profile already blocks a
            // second reward.
            PlayerProfile.wasFBConnected = true;
            GameObject.FindObjectOfType<GameCoreBase>().ScheduleSave(Logic.Serialization.ScheduledSaveType.SaveOnThisFrame);
            PersistentCore.instance.Analytics.GameEvent("Connect to Facebook",
                                                        new Analytics.GameEventParam("Level", PlayerProfile.level),
                                                        new Analytics.GameEventParam("From", SocialManager.GetNetwork(NetworkType.Facebook).connectionSource.ToString()));
        }
    }
}
