/*
 * Holds a box's rewards and picks one at random, weighted by each reward's dropRate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
	public class DailyBonusBox
	{
		public List<DailyBonusReward> rewards = new List<DailyBonusReward>();

		public DailyBonusReward randomReward { get { return this.GetRandomReward(); } }

		DailyBonusReward GetRandomReward()
		{
			int sum = 0;
			foreach(DailyBonusReward reward in rewards)
				sum += reward.dropRate;
			// Random.Range with ints excludes the upper bound, so roll lies in 0 to sum minus 1.
			int roll = UnityEngine.Random.Range(0, sum);

			// Walks cumulative weights: with rates 1 and 3, roll 0 picks the first and rolls 1 to
			// 3 the second; rates of 0 are never picked.
			int pos = 0;
			foreach(DailyBonusReward reward in rewards)
			{
				pos += reward.dropRate;
				if(pos > roll)
					return reward;
			}

			// Reached when the weights sum to 0, e.g. an empty list, since Random.Range(0, 0)
			// returns 0.
			UnityEngine.Debug.LogError("DailyBonusReward ACHTUNG!!!");
			return null;
		}
	}
}
