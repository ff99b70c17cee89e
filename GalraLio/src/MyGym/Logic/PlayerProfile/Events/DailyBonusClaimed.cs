/*
 * Static event type with no payload; listeners use the no-argument Delegate signature.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.PlayerProfile.Events {
	public class DailyBonusClaimed : StaticEvent<DailyBonusClaimed.Delegate> {
		public delegate void Delegate ();

		public DailyBonusClaimed () {
		}
	}
}
