/*
 * Wraps one Player as a bindable list item for the friends window. Dependencies arrive through
 * Strange injection; Setup then attaches the player, which raises change notices for every
 * property read from it, and loads an avatar asynchronously. Visit sends the player through the
 * switch-gym signal, while Unfollow only raises UnfollowRequested so the owner decides what to do.
 * Disposed lets the owner stop a late avatar load from changing the item.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Friends
{
    /// <summary>
    /// ViewModel for single Friend item, storing in FriendsViewModel (member of the window).
    /// </summary>
    [Binding]
    public class FriendViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty handler, so Invoke in Unfollow needs no null check even when nobody
        /// has subscribed.
        /// </summary>
        public event Action<FriendViewModel> UnfollowRequested = _ => { };

        [Inject]
        public AvatarLoader AvatarLoader
        {
            get
            {
                return avatarLoader;
            }

            set
            {
                // An equal value returns early, so bindings are not notified for a repeated
                // injection.
                if (Equals(avatarLoader, value))
                {
                    return;
                }

                avatarLoader = value;
                OnPropertyChanged(nameof(AvatarLoader));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AvatarLoader avatarLoader;

        [Inject]
        public SwitchToAnotherGym SwitchToAnotherGymSignal
        {
            get
            {
                return switchToAnotherGymSignal;
            }

            set
            {
                if (Equals(switchToAnotherGymSignal, value))
                {
                    return;
                }

                switchToAnotherGymSignal = value;
                OnPropertyChanged(nameof(SwitchToAnotherGymSignal));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SwitchToAnotherGym switchToAnotherGymSignal;

        /// <summary>
        /// Friend's name.
        /// </summary>      
        [Binding]
        public string Name
        {
            get
            {
                // Read straight from Player, so this and the other Player-backed getters throw if
                // read before Setup assigns it; the Player setter raises their change notices.
                return Player.Name;
            }
        }

        /// <summary>
        /// Returns if friend needs help.
        /// </summary>
        [Binding]
        public bool NeedHelp
        {
            get
            {
                return Player.NeedHelp;
            }
        }

        /// <summary>
        /// Returns friend's level.
        /// </summary>  
        [Binding]
        public int Level
        {
            get
            {
                return Player.Level;
            }
        }

        /// <summary>
        /// Shows, if Friend's avatar was loaded.
        /// </summary>
        [Binding]
        public bool HasAvatar
        {
            get
            {
                return hasAvatar;
            }

            private set
            {
                // Only a real change raises PropertyChanged, so setting the same value again does
                // not refresh bindings.
                if (hasAvatar == value)
                {
                    return;
                }

                hasAvatar = value;
                OnPropertyChanged(nameof(HasAvatar));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasAvatar;

        /// <summary>
        /// Sprite for Friend's avatar.
        /// </summary>
        [Binding]
        public Sprite Avatar
        {
            get
            {
                return avatar;
            }
            private set
            {
                if (Equals(avatar, value))
                {
                    return;
                }

                avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Sprite avatar;

        /// <summary>
        /// Shows, if Unfollow is possible.
        /// </summary>
        [Binding]
        public bool CanBeUnfollowed
        {
            get
            {
                // Only players of type Followee can be unfollowed; for any other type the binding
                // sees false.
                return Player.Type == PlayerType.Followee;
            }
        }

        /// <summary>
        /// Real Friend's player data.
        /// </summary>
        public Player Player
        {
            get
            {
                return player;
            }
            private set
            {
                // Assigning the same player is ignored; a new one notifies each computed property
                // first and Player itself last.
                if (Equals(player, value))
                {
                    return;
                }

                player = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(NeedHelp));
                OnPropertyChanged(nameof(Level));
                OnPropertyChanged(nameof(CanBeUnfollowed));
                OnPropertyChanged(nameof(Player));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Player player;

        /// <summary>
        /// Sets Disposed flag equal to true.
        /// Used, when model should not react on events anymore, for example.
        /// </summary>
        public bool Disposed
        {
            get
            {
                return disposed;
            }

            set
            {
                // Read by Setup after its await; setting it before the avatar load finishes makes
                // that load drop its result.
                if (disposed == value)
                {
                    return;
                }

                disposed = value;
                OnPropertyChanged(nameof(Disposed));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool disposed;

        /// <summary>
        /// Sets direct link to Friend's player data.
        /// </summary>
        /// <param name="player">Player data.</param>
        public async void Setup(Player player)
        {
            // Player is set before the await, so name, level and help state bind at once while the
            // avatar follows later.
            Player = player;
                        
            // Because Setup is async void, it returns to the caller at this await, and the caller
            // cannot await it or catch errors from the load.
            var avatar = await AvatarLoader.RefreshAvatarFor(player);
            // Skips the assignment if the item was disposed during the load or no sprite came
            // back, leaving Avatar and HasAvatar unchanged.
            if (!Disposed && avatar != null)
            {
                // Avatar is set before HasAvatar, so a view that reacts to the flag already finds
                // the sprite.
                Avatar = avatar;
                HasAvatar = true;
            }
        }
        
        /// <summary>
        /// Requesting Switch to friend's gym.
        /// </summary>
        [Binding]
        public void Visit()
        {          
            // Dispatches the current player; handling the switch is left to the signal's
            // listeners.
            SwitchToAnotherGymSignal.Dispatch(Player);
        }

        /// <summary>
        /// Requesting Unfollow.
        /// </summary>
        [Binding]
        public void Unfollow()
        {
            // Passes this item, so subscribers know which entry asked to be unfollowed.
            UnfollowRequested.Invoke(this);
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null check, so it cannot become null
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
