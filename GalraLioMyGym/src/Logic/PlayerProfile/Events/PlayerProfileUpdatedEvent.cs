/*
 * Static event type with a parameterless delegate for profile updates.
 */
namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
	using GalraLio.MyGym.Core.EventSystem;

	public class PlayerProfileUpdatedEvent : StaticEvent<PlayerProfileUpdatedEvent.Delegate>
	{
		public delegate void Delegate();
	}
}
