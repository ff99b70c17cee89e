/*
 * Holds a quest's reward items, merging items of the same kind whenever a set is built or added
 * to. The constructor groups items by runtime type and folds each group with CombineMultiple, and
 * both addition operators rebuild through that constructor. The coins and experience accessors and
 * ToPlayerRewards read the merged list and need a constructed instance, because on
 * default(QuestRewards) the list is null and these LINQ calls throw.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public struct QuestRewards
    {
        public readonly List<IQuestRewardItem> RewardItems;

        /// <summary>
        /// The first coin item, or null when the rewards hold none.
        /// </summary>
        public CurrencyQuestRewardItem<Coins> coins => RewardItems.OfType<CurrencyQuestRewardItem<Coins>>().FirstOrDefault();
        public ExpQuestRewardItem experience => RewardItems.OfType<ExpQuestRewardItem>().FirstOrDefault();

        public QuestRewards(IEnumerable<IQuestRewardItem> rewardItems)
        {
            RewardItems = rewardItems
                            .GroupBy(item => item.GetType())
                            .SelectMany(CombineMultiple)
                            .ToList();
        }

        /// <summary>
        /// The index from SelectMany is unused; an item that can merge with an earlier one replaces
        /// it, and the rest are kept as separate entries, so resource items of two kinds stay apart
        /// in one group.
        /// </summary>
        static IEnumerable<IQuestRewardItem> CombineMultiple(IGrouping<Type, IQuestRewardItem> grouping, int index)
        {
            var rewards = new List<IQuestRewardItem>();

            var first = true;

            foreach (var item in grouping)
            {
                if (first)
                {
                    first = false;
                    rewards.Add(item);

                    continue;
                }

                var combined = false;

                foreach (var reward in rewards)
                {
                    if (item.MayBeCombinedWith(reward))
                    {
                        // Removing and adding during the loop is allowed only because the break
                        // leaves the enumeration at once; the merged item moves to the end of the
                        // list.
                        rewards.Remove(reward);
                        rewards.Add(reward.CombineWith(item));
                        combined = true;
                        break;
                    }
                }

                if (!combined)
                {
                    rewards.Add(item);
                }
            }

            return rewards;
        }

        public QuestRewards(params IQuestRewardItem[] rewardItems): this((IEnumerable<IQuestRewardItem>)rewardItems)
        {
        }

        public static QuestRewards operator +(QuestRewards qr1, QuestRewards qr2)
        {
            return new QuestRewards(qr1.RewardItems.Concat(qr2.RewardItems));
        }
        
        /// <summary>
        /// Rebuilds the whole list, so the added item is merged into a matching existing item
        /// instead of appended.
        /// </summary>
        public static QuestRewards operator +(QuestRewards qr1, IQuestRewardItem item)
        {
            return new QuestRewards(qr1.RewardItems.Concat(new[] { item }));
        }

        public IEnumerable<Reward> ToPlayerRewards()
        {
            // Only items that implement IHasPlayerReward are converted, and the sequence is lazy,
            // so each enumeration reads PlayerReward again and currency bonuses are rolled again.
            return RewardItems.OfType<IHasPlayerReward>().Select(item => item.PlayerReward);
        }
    }
}
