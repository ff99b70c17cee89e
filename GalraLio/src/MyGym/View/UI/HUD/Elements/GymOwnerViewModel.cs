/*
 * Binds a gym owner's name, level, avatar and follow state to the UI and carries out follow and
 * unfollow actions. Setup must run first, because it stores the Player that the other members
 * read, and GymOwnerHudElement calls it each time the element is shown. FollowerChanged updates
 * then refresh the follow flags. Follow and Unfollow set IsLoading and disable their own button,
 * and SetPlayerType clears IsLoading again when the matching FollowerChanged arrives.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using strange.framework.api;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Levels;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    [Binding]
    public class GymOwnerViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject]
        public INetworkController NetworkController { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public AvatarLoader AvatarLoader { get; set; }

        [Inject]
        public FollowerChanged FollowerChanged { get; set; }

        [Binding]
        public string Name => Player?.Name;

        [Binding]
        public int Level { get; set; }

        [Binding]
        public Sprite Avatar { get; set; }

        [Binding]
        public bool HasAvatar { get; set; }

        /// <summary>
        /// Is false when no player has been set, because the null-conditional result is compared
        /// with true.
        /// </summary>
        [Binding]
        public bool NeedHelp => Player?.NeedHelp == true;

        [Binding]
        public bool CanBeFollowed { get; set; }

        [Binding]
        public bool CanBeUnfollowed { get; set; }

        [Binding]
        public bool IsSocialNetworksFriend { get; set; }

        [Binding]
        public bool ErrorOccured { get; set; }

        [Binding]
        public bool IsLoading { get; set; }

        private Player Player { get; set; }

        protected override void Awake()
        {
            base.Awake();
            FollowerChanged?.AddListener(OnFollowerChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            FollowerChanged?.RemoveListener(OnFollowerChanged);
        }

        /// <summary>
        /// Takes the level from the player, and uses the local profile level when the player's
        /// level is 0. For example, Player.Level 0 with profile level 12 gives Level 12. HasAvatar
        /// becomes true once the awaited load returns, whatever sprite it yields.
        /// </summary>
        public async void Setup(Player player)
        {
            Player = player;
            Level = Player.Level;
            if (Level == 0)
            {
                Level = PlayerProfile.level;
            }

            SetPlayerType(Player.Type);

            Avatar = await AvatarLoader.RefreshAvatarFor(player);
            HasAvatar = true;
        }

        /// <summary>
        /// An event for this owner resets all flags from the new type. An event that makes someone
        /// else a followee can change FriendsManager.CanAddMoreFollowers, so CanBeFollowed is
        /// worked out again, and it stays false while this owner can be unfollowed.
        /// </summary>
        private void OnFollowerChanged(Player player)
        {

            if (Player != null && player.NetworkId == Player.NetworkId)
            {
                SetPlayerType(player.Type);
            }
            else if (player.Type == PlayerType.Followee)
            {
                CanBeFollowed = !CanBeUnfollowed && FriendsManager.CanAddMoreFollowers;
            }

        }

        /// <summary>
        /// A Friend type sets only IsSocialNetworksFriend, and the follow flags keep their earlier
        /// values. Other types let the owner be followed only when it is not a followee and the
        /// follower limit allows it.
        /// </summary>
        private void SetPlayerType(PlayerType type)
        {
            IsLoading = false;

            if (type == PlayerType.Friend)
            {
                IsSocialNetworksFriend = true;
            }
            else
            {
                IsSocialNetworksFriend = false;
                CanBeFollowed = type != PlayerType.Followee && FriendsManager.CanAddMoreFollowers;
                CanBeUnfollowed = type == PlayerType.Followee;
            }
        }

        [Binding]
        public void Follow()
        {
            IsLoading = true;
            CanBeFollowed = false;
            FriendsManager.Follow(Player);
        }

        [Binding]
        public void Unfollow()
        {
            IsLoading = true;
            CanBeUnfollowed = false;
            FriendsManager.Unfollow(Player);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so that an unsubscribe between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
