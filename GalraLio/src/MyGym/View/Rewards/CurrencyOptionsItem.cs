/*
 * Currency visuals: shared amount and particle settings first, then the icon of the reward's own
 * currency.
 */
using System;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Icons;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    [Serializable]
    public class CurrencyOptionsItem : OptionsItem
    {
        public CurrencyType Type;

        public override void Apply(RewardVisualOptions options, Reward reward)
        {
            base.Apply(options, reward);
            // The cast holds because entries from the currencies list are looked up only for
            // CurrencyReward rewards.
            options.Icon = Currencies.IconByType(((CurrencyReward) reward).CurrencyType);
        }
    }
}
