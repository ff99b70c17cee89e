/*
 * StaticEvent type whose listeners take no arguments, named for completing a daily activity.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class CompleteDailyActivity : StaticEvent<CompleteDailyActivity.Delegate>
	{
		public delegate void Delegate();
	}
}
