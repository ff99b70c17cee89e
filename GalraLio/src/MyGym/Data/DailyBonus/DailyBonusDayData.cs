/*
 * Balance row for one daily bonus day, holding its day, level and box1 numbers.
 */
namespace GalraLio.MyGym.Data.DailyBonus
{
	public class DailyBonusDayData
	{
		public int day;
		public int level;
		public int box1;
	}
}
