/*
 * Turns social signals into multi-parameter game events on IAnalytics: follows, gym likes, and
 * equipment fix help. The base class calls Subscribe after injection and Unsubscribe when the game
 * mode context is removed. Each handler reads the player's level, and for follower events the
 * follower total, from injected services at the moment the signal fires.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;

namespace GalraLio.MyGym.Core.Analytics.EventRouters
{
    public class SocialEventsRouter : AnalyticEventsRouter
    {
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }
        
        [Inject]
        public FollowerChanged FollowerChanged { get; set; }

        [Inject]
        public GymLiked GymLiked { get; set; }

        [Inject]
        public FixHelpProvided FixHelpProvided { get; set; }

        [Inject]
        public FixHelpRequested FixHelpRequested { get; set; }

        [Inject]
        public FixHelpRequestShared FixHelpRequestShared { get; set; }

        protected override void Subscribe()
        {
            // Each listener added here must be removed in Unsubscribe with the same method group,
            // or it stays attached after the context is gone.
            FollowerChanged.AddListener(OnFollowerChanged);
            GymLiked.AddListener(OnGymLiked);
            FixHelpRequested.AddListener(OnFixHelpRequested);
            FixHelpProvided.AddListener(OnFixHelpProvided);
            FixHelpRequestShared.AddListener(OnFixHelpRequestShared);
        }

        protected override void Unsubscribe()
        {
            // The null-conditional calls let Unsubscribe run even if a signal was never injected.
            FollowerChanged?.RemoveListener(OnFollowerChanged);
            GymLiked?.RemoveListener(OnGymLiked);
            FixHelpRequested?.RemoveListener(OnFixHelpRequested);
            FixHelpProvided?.RemoveListener(OnFixHelpProvided);
            FixHelpRequestShared?.RemoveListener(OnFixHelpRequestShared);
        }

        private void OnFixHelpRequestShared()
        {
            Analytics.GameEvent("Fix Help Requested Shared", new GameEventParam("Level", PlayerProfile.level));
        }

        private void OnFixHelpProvided(int id)
        {
            Analytics.GameEvent("Fix Help Provided", new GameEventParam("Equipment ID", id));
        }

        private void OnFixHelpRequested(int id)
        {
            // Sends two parameters. Level 8 and equipment 3 give "Fix Help Requested: Level = 8;
            // Equipment ID = 3" in the manager's log text.
            Analytics.GameEvent("Fix Help Requested", new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Equipment ID", id));
        }

        private void OnGymLiked(GymLikeData likeData)
        {
            Analytics.GameEvent("Gym Liked", new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Friend Level", likeData.LikedProfile.Level));
        }

        /// <summary>
        /// The player's new type decides the event: Followee counts as an addition and Stranger as
        /// a removal, and any other type sends nothing. TotalFollowers is read when the signal
        /// fires.
        /// </summary>
        private void OnFollowerChanged(Player player)
        {
            if (player.Type == PlayerType.Followee)
            {
                Analytics.GameEvent("Follower added", new GameEventParam("Level", PlayerProfile.level),
                    new GameEventParam("Total followers", FriendsManager.TotalFollowers));
            }
            else if (player.Type == PlayerType.Stranger)
            {
                Analytics.GameEvent("Follower removed", new GameEventParam("Level", PlayerProfile.level),
                    new GameEventParam("Total followers", FriendsManager.TotalFollowers));
            }
        }
    }
}
