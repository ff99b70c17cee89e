/*
 * View models for each quest reward kind; each wraps the reward item passed to its constructor and
 * exposes binding properties. Experience and currency amounts come from the reward's own ToString,
 * given the base class's three format strings and the bonus colour as an RGB hex string. Resource
 * amounts show only the base reward. Icons come from Storable.GetIcon for resources and from the
 * currency icon table for currencies. The sportsman reward adds nothing to the base.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Logic.Quests.Base;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    #region Visitor rewards
	[Binding]
    public class ExpRewardViewModel : QuestRewardViewModel
    {
        public ExpRewardViewModel(ExpQuestRewardItem reward)
        {
            Reward = reward;
        }

        private ExpQuestRewardItem Reward { get; }

        [Binding]
        public string Amount => Reward?.ToString(NoBonusFormatString, SingleBonusFormatString,
            RangeBonusFormatString, BonusColor.ToRGBHex());
    }

    [Binding]
    public class ResourceRewardViewModel : QuestRewardViewModel
    {
        public ResourceRewardViewModel(ResourceQuestRewardItem reward)
        {
            Reward = reward;
        }

        private ResourceQuestRewardItem Reward { get; }

        /// <summary>
        /// Shows only the base reward number, with none of the bonus format strings or colour.
        /// </summary>
        [Binding] public string Amount => $"{Reward.baseReward}";

        [Binding]
        public Sprite Icon => Logic.Storables.Storable.GetIcon(Reward.resource);
    }

    [Binding]
    public class CurrencyRewardViewModel : QuestRewardViewModel
    {
        public CurrencyRewardViewModel(CurrencyQuestRewardItem reward)
        {
            Reward = reward;
        }

        private CurrencyQuestRewardItem Reward { get; }

        [Binding]
        public string Amount => Reward?.ToString(NoBonusFormatString, SingleBonusFormatString,
            RangeBonusFormatString, BonusColor.ToRGBHex());

        [Binding]
        public Sprite Icon => Icons.Currencies.IconByType(Reward.BaseReward.Type);
    }
    #endregion
    
    #region Sportsman rewards
    [Binding]
    public class BecomeSportsmanRewardViewModel : QuestRewardViewModel
    {
    }
    #endregion
}
