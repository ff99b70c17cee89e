/*
 * Holds a quest's coin and experience reward with optional coin multipliers, and merges two
 * rewards into one through the + operator.
 */
using System;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public struct QuestReward
    {
        public QuestRewardType rewardType;
        public int coins;
        public int experience;
        public float possibleCoinsMultiplier;
        public float activeCoinsMultiplier;

        public QuestReward(QuestRewardType rewardType, int coins, int experience)
        {
            this.rewardType = rewardType;
            this.coins = coins;
            this.experience = experience;
            // A zero multiplier means none, because the properties below treat any value at or
            // below 0 as 1.
            possibleCoinsMultiplier = 0f;
            activeCoinsMultiplier = 0f;
        }

        public QuestReward(QuestRewardType rewardType, int coins, int experience, float possibleCoinsMultiplier, float activeCoinsMultiplier)
        {
            this.rewardType = rewardType;
            this.coins = coins;
            this.experience = experience;
            this.possibleCoinsMultiplier = possibleCoinsMultiplier;
            this.activeCoinsMultiplier = activeCoinsMultiplier;
        }

        /// <summary>
        /// Floors the scaled amount, so 15 coins at 1.5 gives 22.5 and then 22.
        /// </summary>
        public int PossibleCoinsRewardWithMultiplier { get { return (int)Math.Floor(coins * (possibleCoinsMultiplier > 0 ? possibleCoinsMultiplier : 1f)); } }
        public int ActiveCoinsRewardWithMultiplier { get { return (int)Math.Floor(coins * (activeCoinsMultiplier > 0 ? activeCoinsMultiplier : 1f)); } }

        public static QuestReward operator +(QuestReward qr1, QuestReward qr2)
        {
            // Only BecameSportsmen survives a merge, and any other type becomes None. Multipliers
            // are averaged, so 10 coins at 1.5 plus 10 coins with no multiplier gives 20 coins at
            // 0.75, which pays 15.
            return new QuestReward(
                (qr1.rewardType == QuestRewardType.BecameSportsmen || qr2.rewardType == QuestRewardType.BecameSportsmen) ? QuestRewardType.BecameSportsmen : QuestRewardType.None,
                qr1.coins + qr2.coins,
                qr1.experience + qr2.experience,
                (qr1.possibleCoinsMultiplier + qr2.possibleCoinsMultiplier) * 0.5f,
                (qr1.activeCoinsMultiplier + qr2.activeCoinsMultiplier) * 0.5f);
        }
    }
}
