/*
 * Game Center avatar loader whose task completes at once with a null texture for any user id.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social
{
    public class GameCenterAvatarLoader : SocialNetworkAvatarLoader
    {
        public override SocialNetworkType Type => SocialNetworkType.GameCenter;

        public override Task<Texture2D> GetAvatar(string userId)
        {
            return Task.FromResult<Texture2D>(null);
        }
    }
}
