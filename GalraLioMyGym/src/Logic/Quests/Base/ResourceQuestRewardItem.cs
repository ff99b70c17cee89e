/*
 * Describes a fixed amount of one storable resource as a quest reward that merges with rewards for
 * the same resource and converts to a player resources reward.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using System;
using UnityEngine;
using StorableType = GalraLio.MyGym.Logic.Storables.StorableType;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public class ResourceQuestRewardItem : IQuestRewardItem, IHasPlayerReward
    {
        public readonly int baseReward;
        public readonly StorableType resource;

        public ResourceQuestRewardItem(StorableType resource, int amount)
        {
            baseReward = amount;
            this.resource = resource;
        }

        /// <summary>
        /// Any other item type gives null, which never equals the resource, so the result is false.
        /// </summary>
        public bool MayBeCombinedWith(IQuestRewardItem another) =>
            (another as ResourceQuestRewardItem)?.resource == resource;

        public IQuestRewardItem CombineWith(IQuestRewardItem another)
        {
            if (!MayBeCombinedWith(another))
            {
                throw new Exception("Trying to combine different quest rewards");
            }

            var anotherExp = (ResourceQuestRewardItem)another;

            // Throws for a different resource or type; the sum keeps the resource of the incoming
            // item, which equals this one's.
            return anotherExp + this;
        }

        public override string ToString()
        {
            return $"{baseReward}";
        }

        public static ResourceQuestRewardItem operator +(ResourceQuestRewardItem left, ResourceQuestRewardItem right)
        {
            // Example: 3 and 4 of the same resource give a single item of 7 with the left
            // resource.
            return new ResourceQuestRewardItem(left.resource, left.baseReward + right.baseReward);
        }

        public Reward PlayerReward => new ResourcesReward(resource, baseReward);
    }
}
