/*
 * Holds a user's social network profile: name, id, email, network type and friend strings, all
 * settable without checks.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Core.SocialAPI
{
    public class UserSocialInfo
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Email { get; set; }
        public NetworkType Network { get; set; }
        public List<string> Friends { get; set; }
    }
}
