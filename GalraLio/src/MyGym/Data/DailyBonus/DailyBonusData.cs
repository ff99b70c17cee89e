/*
 * JSON state of a daily bonus: its day index and whether the user accepted it.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.DailyBonus
{
	[JsonObject]
	public class DailyBonusData
	{
		public int  dayIdx;
		public bool acceptedByUser;
	}
}
