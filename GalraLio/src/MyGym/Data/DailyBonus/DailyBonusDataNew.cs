/*
 * JSON state of a daily bonus by day number, with whether the user accepted it.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Serializable;

namespace GalraLio.MyGym.Data.DailyBonus
{
	[JsonObject]
	public class DailyBonusDataNew
	{
		public int  dayNumber;
		public bool acceptedByUser;

		public DailyBonusDataNew() { }
	}
}
