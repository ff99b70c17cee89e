/*
 * Visual options for non-currency rewards, selected by reward type.
 */
using System;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    [Serializable]
    public class RewardOptionsItem : OptionsItem
    {
        public RewardType Type;
        public Sprite Icon;

        public override void Apply(RewardVisualOptions options, Reward reward)
        {
            base.Apply(options, reward);
            // Resources rewards take the sprite of their specific resource from GUICollections;
            // every other type uses the single configured Icon.
            options.Icon = reward.Type == RewardType.Resources
                ? SingletonResource<GUICollections>.instance.GetSprite(((ResourcesReward) reward).Resource)
                : Icon;
        }
    }
}
