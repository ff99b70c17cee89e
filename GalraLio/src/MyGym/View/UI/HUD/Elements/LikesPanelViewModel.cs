/*
 * Loads and shows the like count of the current gym owner, and switches the player's like on and
 * off. Start requests the counts once, and the panel becomes available only after a successful
 * response. Like updates the local state right away, dispatches GymLiked with the new count, and
 * then sends the like request to the network.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using JetBrains.Annotations;
    using Logic.Rooms;
    using strange.extensions.context.api;
    using strange.extensions.injector.api;
    using strange.framework.api;
    using Core.Network;
    using Core.Network.Requests.Social;
    using Core.Strange.Signals;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityWeld.Binding;

    [Binding]
    public class LikesPanelViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        [Inject]
        public GymOwner GymOwner { get; set; }

        [Inject]
        public GymLiked GymLiked { get; set; }

        [Inject]
        public INetworkController NetworkController { get; set; }

        [Binding]
        public bool LikesAvailable { get; set; }

        [Binding]
        public bool AlreadyLiked { get; set; }

        [Binding]
        public int Likes { get; set; }

        [Binding]
        public bool HasLikes => Likes > 0;

        protected override async void Start()
        {
            base.Start();

            var response = await NetworkController.GetLikesAsync(GymOwner.Owner.ProfileId);


            // On a failed response, Likes, AlreadyLiked and LikesAvailable keep their defaults of
            // 0, false and false.
            if (!response.IsOk)
            {
                return;
            }
                
            Likes = response.Result.Likes;
            AlreadyLiked = response.Result.Liked;
            LikesAvailable = true;

        }

        /// <summary>
        /// Updates the count before the server replies and does not wait for LikeAsync to finish.
        /// For example, with 5 likes and AlreadyLiked false, the count becomes 6, GymLiked
        /// dispatches 6 and AlreadyLiked becomes true. A second call goes back to 5 and false.
        /// </summary>
        [Binding]
        public void Like()
        {
            if (AlreadyLiked)
            {
                Likes -= 1;
            }
            else
            {
                Likes += 1;
            }

            // The dispatch happens before the flag is flipped and carries the count that has
            // already been updated.
            GymLiked.Dispatch(Likes);
            AlreadyLiked = !AlreadyLiked;

            NetworkController.LikeAsync(GymOwner.Owner.ProfileId);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
