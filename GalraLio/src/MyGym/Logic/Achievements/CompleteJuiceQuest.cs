/*
 * StaticEvent type whose listeners take no arguments, named for completing a juice quest.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class CompleteJuiceQuest : StaticEvent<CompleteJuiceQuest.Delegate>
	{
		public delegate void Delegate();
	}
}
