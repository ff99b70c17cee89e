/*
 * Backs a UI-bound card for one gym owner. The view binds to its properties through UnityWeld, and
 * every setter raises PropertyChanged only when the value actually changes. Services arrive
 * through the [Inject] properties. Setup then fills the card from a Player, and FollowerChanged
 * signals keep the follow buttons current after that. Follow and Unfollow set IsLoading and hand
 * the request to FriendsManager; loading is cleared again in SetPlayerType, which runs from Setup
 * or when a FollowerChanged signal names this owner.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using System.ComponentModel;
    using Core.Network;
    using Core.Network.Friends;
    using Core.Social;
    using Core.Strange.Signals;
    using Logic.Core;
    using Logic.PlayerProfile.Facade;
    using UnityEngine;
    using UnityWeld.Binding;

    [Binding]
    public class GymOwnerViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        private ILogicPlayerProfile playerProfile;
        private IServerApi serverApi;
        private IFriendsManager friendsManager;
        private AvatarLoader avatarLoader;
        private FollowerChanged followerChanged;
        private int level;
        private Sprite avatar;
        private bool hasAvatar;
        private bool canBeFollowed;
        private bool canBeUnfollowed;
        private bool isSocialNetworksFriend;
        private bool errorOccured;
        private bool isLoading;
        /// <summary>
        /// Source for the Name and NeedHelp bindings; it is assigned only through the private
        /// Player property so that those bindings are notified.
        /// </summary>
        private Player player;

        public event PropertyChangedEventHandler PropertyChanged;

        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get { return playerProfile; }
            set
            {
                if (object.Equals(playerProfile, value)) return;
                playerProfile = value;
                OnPropertyChanged(nameof(PlayerProfile));
            }
        }
        [Inject]
        public IServerApi ServerApi
        {
            get { return serverApi; }
            set
            {
                if (object.Equals(serverApi, value)) return;
                serverApi = value;
                OnPropertyChanged(nameof(ServerApi));
            }
        }
        [Inject]
        public IFriendsManager FriendsManager
        {
            get { return friendsManager; }
            set
            {
                if (object.Equals(friendsManager, value)) return;
                friendsManager = value;
                OnPropertyChanged(nameof(FriendsManager));
            }
        }

        [Inject]
        public AvatarLoader AvatarLoader
        {
            get { return avatarLoader; }
            set
            {
                if (object.Equals(avatarLoader, value)) return;
                avatarLoader = value;
                OnPropertyChanged(nameof(AvatarLoader));
            }
        }

        [Inject]
        public FollowerChanged FollowerChanged
        {
            get { return followerChanged; }
            set
            {
                if (object.Equals(followerChanged, value)) return;
                followerChanged = value;
                OnPropertyChanged(nameof(FollowerChanged));
            }
        }

        [Binding]
        public string Name
        {
            // Null until Setup assigns a player, so the label binding receives null until then.
            get => Player?.Name;
        }

        [Binding]
        public int Level
        {
            get { return level; }
            set
            {
                if (level == value) return;
                level = value;
                OnPropertyChanged(nameof(Level));
            }
        }

        [Binding]
        public Sprite Avatar
        {
            get { return avatar; }
            set
            {
                if (object.Equals(avatar, value)) return;
                avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        [Binding]
        public bool HasAvatar
        {
            get { return hasAvatar; }
            set
            {
                if (hasAvatar == value) return;
                hasAvatar = value;
                OnPropertyChanged(nameof(HasAvatar));
            }
        }

        [Binding]
        public bool NeedHelp
        {
            // Falls back to false while no player is set.
            get => Player?.NeedHelp ?? false;
        }

        [Binding]
        public bool CanBeFollowed
        {
            get { return canBeFollowed; }
            set
            {
                if (canBeFollowed == value) return;
                canBeFollowed = value;
                OnPropertyChanged(nameof(CanBeFollowed));
            }
        }

        [Binding]
        public bool CanBeUnfollowed
        {
            get { return canBeUnfollowed; }
            set
            {
                if (canBeUnfollowed == value) return;
                canBeUnfollowed = value;
                OnPropertyChanged(nameof(CanBeUnfollowed));
            }
        }

        [Binding]
        public bool IsSocialNetworksFriend
        {
            get { return isSocialNetworksFriend; }
            set
            {
                if (isSocialNetworksFriend == value) return;
                isSocialNetworksFriend = value;
                OnPropertyChanged(nameof(IsSocialNetworksFriend));
            }
        }

        [Binding]
        public bool ErrorOccured
        {
            get { return errorOccured; }
            set
            {
                if (errorOccured == value) return;
                errorOccured = value;
                OnPropertyChanged(nameof(ErrorOccured));
            }
        }

        [Binding]
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value) return;
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        private Player Player
        {
            get { return player; }
            set
            {
                if (object.Equals(player, value)) return;
                player = value;
                // Name and NeedHelp have no setters of their own, so their change notifications
                // are raised here whenever the player changes.
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(NeedHelp));
                OnPropertyChanged(nameof(Player));
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Subscribed here and removed in OnDestroy so the handler does not outlive the object;
            // the null-conditional skips both calls when no signal was injected.
            FollowerChanged?.AddListener(OnFollowerChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            FollowerChanged?.RemoveListener(OnFollowerChanged);
        }

        public async void Setup(Player player)
        {
            // Assigning through the property raises the Name, NeedHelp and Player notifications
            // before the rest of the setup runs.
            Player = player;

            Level = Player.Level;
            // A level of 0 is taken as not provided, and the local profile's level is shown
            // instead; for example, a player with Level 0 while the profile is level 12 shows 12.
            if (Level == 0)
            {
                Level = PlayerProfile.level;
            }

            // Sets the friend flag and the follow buttons from the player's relationship, and
            // clears IsLoading.
            SetPlayerType(Player.Type);

            // The method returns to its caller at this await; Avatar and HasAvatar are set only
            // once the loader completes, so HasAvatar stays false until the sprite is there.
            Avatar = await AvatarLoader.RefreshAvatarFor(player);
            HasAvatar = true;
        }

        /// <summary>
        /// Handles any follower change, not only this owner's. Before Setup there is no owner yet, so
        /// only the follow button is re-checked.
        /// </summary>
        private void OnFollowerChanged(Player player)
        {
            // Matches by NetworkId rather than by reference, so a different Player instance
            // describing the same owner still updates this card.
            if (Player != null && player.NetworkId == Player.NetworkId)
            {
                SetPlayerType(player.Type);
            }
            else
            {
                // When another player becomes a followee, FriendsManager.CanAddMoreFollowers is
                // read again so the follow button reflects its current value; the button stays
                // false while this owner can be unfollowed.
                if (player.Type == PlayerType.Followee)
                {
                    CanBeFollowed = !CanBeUnfollowed && FriendsManager.CanAddMoreFollowers;
                }
            }
        }

        private void SetPlayerType(PlayerType type)
        {
            IsLoading = false;

            // A friend only sets IsSocialNetworksFriend; CanBeFollowed and CanBeUnfollowed keep
            // whatever values they had.
            if (type == PlayerType.Friend)
            {
                IsSocialNetworksFriend = true;
            }
            else
            {
                IsSocialNetworksFriend = false;
                // Example: a Followee gets CanBeFollowed false and CanBeUnfollowed true; any other
                // non-friend type gets CanBeUnfollowed false and CanBeFollowed equal to
                // CanAddMoreFollowers.
                CanBeFollowed = type != PlayerType.Followee && FriendsManager.CanAddMoreFollowers;
                CanBeUnfollowed = type == PlayerType.Followee;
            }
        }

        [Binding]
        public void Follow()
        {
            // The button is disabled and loading is shown right away; both are settled again when
            // a FollowerChanged signal for this owner reaches SetPlayerType.
            IsLoading = true;
            CanBeFollowed = false;
            FriendsManager.Follow(Player);
        }

        [Binding]
        public void Unfollow()
        {
            IsLoading = true;
            // Mirrors Follow: the unfollow button stays hidden until the result arrives through
            // OnFollowerChanged.
            CanBeUnfollowed = false;
            FriendsManager.Unfollow(Player);
        }

        /// <summary>
        /// Every setter calls this after storing its field, so handlers read the new value.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
