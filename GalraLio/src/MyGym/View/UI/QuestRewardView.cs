/*
 * Turns a QuestRewards object into the flat list of reward view models that UnityWeld bindings
 * display, copying the inspector's format strings and colour into each one. SetRewards rebuilds
 * that list in a fixed order and refills the existing observable list, so bindings attached to
 * Rewards keep the same instance.
 */
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Logic.Quests.Base;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Binding view that lists a quest's rewards: currencies first (by type, descending), then
    /// experience, then resources. Bonus amounts are shown with the inspector's format strings
    /// and colour unless SetRewards is told not to.
    /// </summary>
    [Binding]
    public class QuestRewardView : MonoBehaviour, INotifyPropertyChanged
    {
        public string noBonusFormatString = "{0}";
        /// <summary>
        /// The rich-text colour tag wraps the bonus part, and {1} sits in the tag's hex colour
        /// slot.
        /// </summary>
        public string singleBonusFormatString = "{0} <color=#{1}>+{2}</color>";
        public string rangeBonusFormatString = "{0} <color=#{1}>+{2}..{3}</color>";
        public Color bonusColor = Color.green;

        [System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }

        [Binding]
        public ObservableList<QuestRewardViewModel> Rewards
        {
            get => _rewards;
            set
            {
                // Assigning the same list again raises no PropertyChanged.
                if (Equals(_rewards, value))
                    return;
                _rewards = value;
                OnPropertyChanged(nameof(Rewards));
            }
        }

        /// <summary>
        /// Starts non-null so that SetRewards can Clear it before anything has been assigned.
        /// </summary>
        private ObservableList<QuestRewardViewModel> _rewards = new ObservableList<QuestRewardViewModel>();

        /// <summary>Replaces the shown rewards; without showBonus only base amounts are shown.</summary>
        public void SetRewards(QuestRewards rewards, bool showBonus = true)
        {
            var list = new System.Collections.Generic.List<QuestRewardViewModel>();
            // rewards must not be null, since its RewardItems are read directly.
            foreach (var rewardItem in rewards.RewardItems
                .OfType<CurrencyQuestRewardItem>()
                .OrderByDescending(item => item.BaseReward.Type))
            {
                list.Add(new CurrencyRewardViewModel(rewardItem));
            }

            if (rewards.experience != null)
            {
                list.Add(new ExpRewardViewModel(rewards.experience));
            }

            foreach (var rewardItem in rewards.RewardItems.OfType<ResourceQuestRewardItem>())
            {
                list.Add(new ResourceRewardViewModel(rewardItem));
            }

            // With showBonus false, every format becomes noBonusFormatString, so the coloured
            // bonus part of the default strings is not shown.
            foreach (var reward in list)
            {
                reward.NoBonusFormatString = noBonusFormatString;
                reward.SingleBonusFormatString = showBonus ? singleBonusFormatString : noBonusFormatString;
                reward.RangeBonusFormatString = showBonus ? rangeBonusFormatString : noBonusFormatString;
                reward.BonusColor = bonusColor;
            }

            // Clearing and refilling keeps the same list instance, so the Rewards setter and its
            // PropertyChanged are not used here.
            Rewards.Clear();
            Rewards.AddRange(list);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
