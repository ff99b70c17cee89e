/*
 * Exposes a read-only followers limit, fixed at 10 per instance.
 */
namespace GalraLio.MyGym.Data
{
    public class Constraints
    {
        private int followersLimit = 10;

        public int FollowersLimit => followersLimit;
    }
}
