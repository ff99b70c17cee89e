/*
 * Drives the likes counter for the visited gym. Start fetches the owner's like count and whether
 * the player already liked the gym, and makes the panel available only when that request succeeds.
 * Toggling AlreadyLiked moves Likes up or down by one. The change is sent only when the view is
 * destroyed, and only if the final liked state differs from the one loaded at start.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using System.ComponentModel;
    using Core.Network;
    using Core.Network.Requests;
    using Core.Network.Requests.Social;
    using Core.Strange.Signals;
    using Logic.PlayerProfile.Facade;
    using Logic.Rooms;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityWeld.Binding;

    [Binding]
    public class LikesPanelViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        private GymOwner gymOwner;
        private GymLiked gymLiked;
        private IServerApi serverApi;
        private bool likesAvailable;
        private int likes;
        private bool alreadyLiked;
        /// <summary>
        /// Liked state as loaded from the server, compared against alreadyLiked in OnDestroy.
        /// </summary>
        private bool alreadyLikedOnStart;

        public event PropertyChangedEventHandler PropertyChanged;

        [Inject]
        public GymOwner GymOwner
        {
            get { return gymOwner; }
            set
            {
                if (object.Equals(gymOwner, value)) return;
                gymOwner = value;
                OnPropertyChanged(nameof(GymOwner));
            }
        }

        [Inject]
        public GymLiked GymLiked
        {
            get { return gymLiked; }
            set
            {
                if (object.Equals(gymLiked, value)) return;
                gymLiked = value;
                OnPropertyChanged(nameof(GymLiked));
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

        [Binding]
        public bool LikesAvailable
        {
            get { return likesAvailable; }
            set
            {
                if (likesAvailable == value) return;
                likesAvailable = value;
                OnPropertyChanged(nameof(LikesAvailable));
            }
        }

        [Binding]
        public bool AlreadyLiked
        {
            get { return alreadyLiked; }
            set
            {
                if (alreadyLiked == value) return;
                alreadyLiked = value;
                OnPropertyChanged(nameof(AlreadyLiked));

                // Example: with 10 likes, setting AlreadyLiked to true makes Likes 11, and setting
                // it back to false returns it to 10.
                if (alreadyLiked)
                {
                    ++Likes;
                }
                else
                {
                    --Likes;
                }
            }
        }

        [Binding]
        public int Likes
        {
            get { return likes; }
            set
            {
                if (likes == value) return;
                likes = value;
                // HasLikes is derived from Likes, so it is notified here along with it.
                OnPropertyChanged(nameof(HasLikes));
                OnPropertyChanged(nameof(Likes));
            }
        }

        [Binding]
        public bool HasLikes => Likes > 0;

        protected override async void Start()
        {
            base.Start();

            var likesData = await ServerApi.GetLikesAsync(GymOwner.Owner.ProfileId);
            // On failure LikesAvailable stays false and the counters keep their defaults.
            if (!likesData.IsOk) return;

            // Setting AlreadyLiked to true here also raises Likes from 0 to 1, but the server
            // count assigned just after replaces it.
            AlreadyLiked = likesData.Result.Liked;
            // Recorded after the assignment so the starting state matches what was just loaded.
            alreadyLikedOnStart = alreadyLiked;
            Likes = likesData.Result.Likes;
            LikesAvailable = true;
        }

        [Binding]
        public void Like()
        {
        }

        protected override void OnDestroy()
        {
            // Toggling an even number of times ends back at the starting state, and then nothing
            // is sent.
            if (alreadyLiked != alreadyLikedOnStart)
            {
                GymLiked.Dispatch(new GymLikeData(Likes, GymOwner.Owner));
                // The same call is made whether the player liked or unliked, and it is not
                // awaited, so destruction continues without waiting for its result.
                ServerApi.LikeAsync(GymOwner.Owner.ProfileId);
            }

            base.OnDestroy();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
