/*
 * Static event type whose delegate carries one integer level.
 */
namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
	using GalraLio.MyGym.Core.EventSystem;

	public class LevelUpEvent : StaticEvent<LevelUpEvent.Delegate, int>
	{
		public delegate void Delegate(int lvl);
	}
}
