/*
 * Describes a quest reward of a fixed amount of one resource type. Two such rewards merge only
 * when their resource types match, and merging adds their amounts. The item can also be turned
 * into a player-facing resources reward.
 */
using System;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Cards.Core;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public class ResourceQuestRewardItem : IQuestRewardItem, IHasPlayerReward
    {
        public readonly int                   baseReward;
        public readonly ResourceType          resource;

        public ResourceQuestRewardItem(ResourceType resource, int amount)
        {
            this.baseReward           = amount;
            this.resource           = resource;
        }

        public bool MayBeCombinedWith(IQuestRewardItem another)
        {
            // When `another` is null or is not a `ResourceQuestRewardItem`, the null-conditional
            // yields null, which never equals `resource`, so the result is false.
            return (another as ResourceQuestRewardItem)?.resource == resource;
        }

        public IQuestRewardItem CombineWith(IQuestRewardItem another)
        {
            if (MayBeCombinedWith(another) == false)
            {
                throw new Exception("Trying to combine different quest rewards");
            }

            var x = (ResourceQuestRewardItem) another;
            // The combine check above guarantees both items share a resource, so it does not
            // matter that the sum takes `another`'s type.
            return x + this;
        }

        public override string ToString()
        {
            return $"{baseReward}";
        }

        public static ResourceQuestRewardItem operator +(ResourceQuestRewardItem left, ResourceQuestRewardItem right)
        {
            // The result takes `left`'s resource and sums the amounts. For example, 1 of a
            // resource plus 2 of the same resource gives 3.
            return new ResourceQuestRewardItem(left.resource, left.baseReward + right.baseReward);
        }

        /// <summary>
        /// Each read builds a new reward object from the current type and amount.
        /// </summary>
        public Reward PlayerReward => new Rewards.Types.ResourcesReward(resource, baseReward, null, false);
    }
}
