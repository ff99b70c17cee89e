/*
 * Static event that carries the number of calendar days that passed.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
	public class NewDayEvent : StaticEvent<NewDayEvent.Delegate, int>
	{
		public delegate void Delegate(int days);
	}
}
