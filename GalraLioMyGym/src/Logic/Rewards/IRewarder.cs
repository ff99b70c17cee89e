using System.Collections.Generic;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;

namespace GalraLio.MyGym.Logic.Rewards
{
    public enum RewardType
    {
        Exp,
        Resources,
        Currency,
        Style,
        GreenExp,
    }

    /// <summary>
    /// Gives rewards now, or stores them under an id so they can be given later.
    /// </summary>
    public interface IRewarder
    {
        void GiveReward(Reward reward);
        void GiveReward(RewardOptions rewardOptions);
        void GiveRewards(params Reward[] reward);

        void GiveRewards(List<RewardOptions> reward);

        /// <summary>
        /// returns id of saved reward
        /// </summary>
        string SaveDelayReward(Reward reward);

        /// <summary>
        /// Returns whether a stored reward with that id was removed.
        /// </summary>
        bool RemoveDelayReward(string id);

        /// <summary>
        /// returns false if there is no reward with such id
        /// </summary>
        bool TryGiveDelayReward(string id, bool immediately);
    }
}
