/*
 * Static event type with a parameterless delegate for daily bonus claims.
 */
namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
	using GalraLio.MyGym.Core.EventSystem;

	public class DailyBonusClaimed : StaticEvent<DailyBonusClaimed.Delegate>
	{
		public delegate void Delegate();
	}
}
