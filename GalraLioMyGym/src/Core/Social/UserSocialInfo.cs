/*
 * Plain data holder for a user's name, id, email, network type and friend list.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Core.Social
{
    public class UserSocialInfo
    {
        public string Name { get; set; }
        
        public string Id { get; set; }

        public string Email { get; set; }

        public SocialNetworkType SocialNetwork { get; set; }

        public List<string> Friends { get; set; }
    }
}
