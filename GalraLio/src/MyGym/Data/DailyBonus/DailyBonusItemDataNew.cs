/*
 * JSON daily bonus item: a claimed flag and its reward Cost.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Data.DailyBonus
{
	[JsonObject]
	public class DailyBonusItemDataNew
	{
		public bool claimed;
		public Cost reward = new Cost();
	}
}
