/*
 * Bindable row for one player in the friends window. Setup stores the player, which raises change
 * notifications for every property derived from it, then awaits the avatar loader and publishes
 * the sprite. Visit dispatches the gym-switch signal with the player, while Unfollow only raises
 * UnfollowRequested for the owning window to handle. The injected loader and signal must be set
 * before Setup or Visit runs.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends
{
    using Core.Network.Friends;
    using JetBrains.Annotations;
    using System;
    using System.ComponentModel;
    using UnityEngine;
    using UnityWeld.Binding;

    [Binding]
    public class FriendViewModel : INotifyPropertyChanged
    {
        [Inject, UsedImplicitly]
        public Core.Social.AvatarLoader AvatarLoader
        {
            get => avatarLoader;
            set
            {
                // These setters compare first, so bindings are notified only when the value
                // actually changes.
                if (Equals(avatarLoader, value)) return;
                avatarLoader = value;
                OnPropertyChanged(nameof(AvatarLoader));
            }
        }

        [Inject, UsedImplicitly]
        public Core.Strange.Signals.SwitchToAnotherGym SwitchToAnotherGym
        {
            get => switchToAnotherGym;
            set
            {
                if (Equals(switchToAnotherGym, value)) return;
                switchToAnotherGym = value;
                OnPropertyChanged(nameof(SwitchToAnotherGym));
            }
        }

        /// <summary>
        /// Name, NeedHelp, Level and CanBeUnfollowed read straight from Player, so they need Setup
        /// to have run first.
        /// </summary>
        [Binding, UsedImplicitly]
        public string Name => Player.Name;

        [Binding, UsedImplicitly]
        public bool NeedHelp => Player.NeedHelp;

        [Binding, UsedImplicitly]
        public int Level => Player.Level;

        [Binding, UsedImplicitly]
        public bool HasAvatar
        {
            get => hasAvatar;
            private set
            {
                if (hasAvatar == value) return;
                hasAvatar = value;
                OnPropertyChanged(nameof(HasAvatar));
            }
        }

        [Binding, UsedImplicitly]
        public Sprite Avatar
        {
            get => avatar;
            private set
            {
                if (Equals(avatar, value)) return;
                avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        [Binding, UsedImplicitly]
        public bool CanBeUnfollowed => Player.Type == PlayerType.Followee;

        [Binding, UsedImplicitly]
        public void Visit()
        {
            SwitchToAnotherGym.Dispatch(Player);
        }

        [Binding, UsedImplicitly]
        public void Unfollow()
        {
            UnfollowRequested(this);
        }

        /// <summary>
        /// Starts with an empty handler, so Unfollow can invoke it without a null check.
        /// </summary>
        public event Action<FriendViewModel> UnfollowRequested = a =>
        {

        };

        /// <summary>
        /// Set from outside when the row is discarded; it stops an avatar that finishes loading
        /// afterwards from being applied.
        /// </summary>
        public bool Disposed
        {
            get => disposed;
            set
            {
                if (disposed == value) return;
                disposed = value;
                OnPropertyChanged(nameof(Disposed));
            }
        }

        /// <summary>
        /// The avatar is applied only if the load returned a sprite and the row was not disposed
        /// during the await; otherwise HasAvatar and Avatar stay as they were.
        /// </summary>
        public async void Setup(Player player)
        {
            Player = player;
            Sprite loaded = await AvatarLoader.RefreshAvatarFor(player);
            if (!Disposed && loaded != null)
            {
                Avatar = loaded;
                HasAvatar = true;
            }
        }

        public Player Player
        {
            get => player;
            private set
            {
                // An equal player skips all five notifications; a new one refreshes every bound
                // property derived from it.
                if (Equals(player, value)) return;
                player = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(NeedHelp));
                OnPropertyChanged(nameof(Level));
                OnPropertyChanged(nameof(CanBeUnfollowed));
                OnPropertyChanged(nameof(Player));
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private Core.Social.AvatarLoader avatarLoader;
        private Core.Strange.Signals.SwitchToAnotherGym switchToAnotherGym;
        private bool hasAvatar;
        private Sprite avatar;
        private Player player;
        private bool disposed;
        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;
    }
}
