/*
 * Marks quest logic that exposes a Reward for the player.
 */
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public interface IHasPlayerReward
    {
        Reward PlayerReward { get; }
    }
}
