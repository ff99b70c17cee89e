/*
 * Turns social signals into named analytics events. Subscribe attaches one handler to each of five
 * signals, and Unsubscribe detaches them again. Each handler calls Analytics.GameEvent with an
 * event name, plus parameters taken from the profile level, the friends manager's follower total
 * or the signal's int argument.
 */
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
            FollowerChanged.AddListener(OnFollowerChanged);
            GymLiked.AddListener(OnGymLiked);
            FixHelpRequested.AddListener(OnFixHelpRequested);
            FixHelpProvided.AddListener(OnFixHelpProvided);
            FixHelpRequestShared.AddListener(OnFixHelpRequestShared);
        }

        protected override void Unsubscribe()
        {
            // Each removal has its own null guard, so a signal that isn't injected doesn't stop
            // the other signals from being detached.
            if (FollowerChanged != null)
            {
                FollowerChanged.RemoveListener(OnFollowerChanged);
            }

            if (GymLiked != null)
            {
                GymLiked.RemoveListener(OnGymLiked);
            }

            if (FixHelpRequested != null)
            {
                FixHelpRequested.RemoveListener(OnFixHelpRequested);
            }

            if (FixHelpProvided != null)
            {
                FixHelpProvided.RemoveListener(OnFixHelpProvided);
            }

            if (FixHelpRequestShared != null)
            {
                FixHelpRequestShared.RemoveListener(OnFixHelpRequestShared);
            }
        }

        void OnFixHelpRequestShared()
        {
            Analytics.GameEvent("Fix Help Requested Shared",
                                new GameEventParam("Level", PlayerProfile.level));
        }

        void OnFixHelpProvided(int id)
        {
            Analytics.GameEvent("Fix Help Provided",
                                new GameEventParam("Equipment ID", id));
        }

        /// <summary>
        /// Sends both the profile level and the equipment id, while a provided fix sends only the
        /// id.
        /// </summary>
        void OnFixHelpRequested(int id)
        {
            Analytics.GameEvent("Fix Help Requested",
                                new GameEventParam("Level", PlayerProfile.level),
                                new GameEventParam("Equipment ID", id));
        }

        /// <summary>
        /// The like count passed by the signal is ignored; only the event name is logged.
        /// </summary>
        void OnGymLiked(int likes)
        {
            Analytics.GameEvent("Gym Liked");
        }

        /// <summary>
        /// The event chosen depends on the player's Type. Followee logs "Follower added", the
        /// enum's default value logs "Follower removed", and any other value logs nothing. Both
        /// events send the level and the TotalFollowers value read when the signal is dispatched.
        /// </summary>
        void OnFollowerChanged(Player player)
        {
            if (player.Type == PlayerType.Followee)
            {
                Analytics.GameEvent("Follower added",
                                    new GameEventParam("Level", PlayerProfile.level),
                                    new GameEventParam("Total followers", FriendsManager.TotalFollowers));
            }
            else if (player.Type == default(PlayerType))
            {
                Analytics.GameEvent("Follower removed",
                                    new GameEventParam("Level", PlayerProfile.level),
                                    new GameEventParam("Total followers", FriendsManager.TotalFollowers));
            }
        }
    }
}
