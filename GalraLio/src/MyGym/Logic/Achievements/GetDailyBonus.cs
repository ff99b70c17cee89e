/*
 * StaticEvent type whose listeners take no arguments, named for getting the daily bonus.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class GetDailyBonus : StaticEvent<GetDailyBonus.Delegate>
	{
		public delegate void Delegate();
	}
}
