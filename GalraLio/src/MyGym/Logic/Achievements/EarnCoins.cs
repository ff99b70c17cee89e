/*
 * StaticEvent type whose listeners receive one int, the coins amount.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class EarnCoins : StaticEvent<EarnCoins.Delegate, int>
	{
		public delegate void Delegate(int coins);
	}
}
