/*
 * Declares an empty rank achievement class with no members.
 */
using GalraLio.MyGym.Data.RankAchievement;

namespace GalraLio.MyGym.Data.RankAchievement
{
    public class RankAchievment
    {

    }
}
