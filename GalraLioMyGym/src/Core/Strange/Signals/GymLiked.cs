/*
 * Signal whose GymLikeData payload pairs a like counter with the liked Player profile; both fields
 * are readonly and set only by the constructor.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class GymLiked : Signal<GymLikeData> { }

    public sealed class GymLikeData
    {
        public readonly int LikeCounter;
        public readonly Network.Friends.Player LikedProfile;

        public GymLikeData(int likeCounter, Network.Friends.Player likedProfile)
        {
            LikeCounter = likeCounter;
            LikedProfile = likedProfile;
        }
    }
}
