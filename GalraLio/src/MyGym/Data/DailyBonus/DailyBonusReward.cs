/*
 * Reward row of a bonus box whose reward text becomes a Cost with a random count.
 */
using GalraLio.MyGym.Core.Env;
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
	public class DailyBonusReward
	{
		public int boxId;
		public int dropRate;
		public int countMin;
		public int countMax;

		/// <summary>
		/// Though not public, it is still filled because DataRow.InitObject also sets non-public
		/// fields; it holds "Coins", "Bucks" or a resource type name.
		/// </summary>
		[CSVName("reward")]
		protected string _reward;

		/// <summary>
		/// Each read rolls a new count, so two reads can differ.
		/// </summary>
		public Cost reward { get { return this.GetReward(); } }

		[CSVName("")]
		Cost GetReward()
		{
			if (_reward == "Coins")
				return new Cost(Cost.CostType.CoinsOnly, randomCount, 0);
			else if (_reward == "Bucks")
				return new Cost(Cost.CostType.BucksOnly, randomCount, 0);

			// Compares against each ResourceType name; unknown text logs an error and yields an
			// empty Cost, which isFree treats as free.
			foreach (PlayerProfile.ResourceType resourceType in ((PlayerProfile.ResourceType[])System.Enum.GetValues(typeof(PlayerProfile.ResourceType))))
				if (resourceType.ToString() == _reward)
					return new Cost(resourceType, randomCount);

			UnityEngine.Debug.LogError("DailyBonusReward wrong reward value");
			return new Cost();
		}

		/// <summary>
		/// The +1 makes countMax reachable: 5 and 10 give 5 to 10.
		/// </summary>
		int randomCount { get { return Random.Range(countMin, countMax + 1); } }
	}
}
