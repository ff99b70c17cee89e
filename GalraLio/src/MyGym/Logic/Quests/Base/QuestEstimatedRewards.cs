/*
 * Holds a quest's expected reward as a fixed base part plus a minimum and a maximum bonus part,
 * and sums several such estimates field by field with the + operator.
 */
#region Using Directives

using UnityEngine;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quest;
using GalraLio.MyGym.View.UI.Windows.Quest.Items;

#endregion


namespace GalraLio.MyGym.Logic.Quests.Base
{
	public struct QuestEstimatedRewards
	{
		public QuestReward baseReward;
		public QuestReward bonusRewardMin;
		public QuestReward bonusRewardMax;
		public QuestEstimatedRewards(QuestReward baseReward, QuestReward bonusRewardMin, QuestReward bonusRewardMax)
		{
			this.baseReward = baseReward;
			this.bonusRewardMin = bonusRewardMin;
			this.bonusRewardMax = bonusRewardMax;
		}

		/// <summary>
		/// Builds an estimate with no bonus: both bonus parts have zero amounts but copy the base
		/// reward's type and both coin multipliers.
		/// </summary>
		public QuestEstimatedRewards(QuestReward baseReward)
		{
			this.baseReward = baseReward;
			this.bonusRewardMin = new QuestReward(baseReward.rewardType, 0, 0, baseReward.possibleCoinsMultiplier, baseReward.activeCoinsMultiplier);
			this.bonusRewardMax = new QuestReward(baseReward.rewardType, 0, 0, baseReward.possibleCoinsMultiplier, baseReward.activeCoinsMultiplier);
		}

		public static QuestEstimatedRewards operator +(QuestEstimatedRewards qr1, QuestEstimatedRewards qr2)
		{
			return new QuestEstimatedRewards(qr1.baseReward + qr2.baseReward,
				qr1.bonusRewardMin + qr2.bonusRewardMin,
				qr1.bonusRewardMax + qr2.bonusRewardMax);
		}

	}
}
