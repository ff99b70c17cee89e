using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	/// <summary>
	/// Static event with no arguments, raised when a sportsman is sold.
	/// </summary>
	public class SellSportsman : StaticEvent<SellSportsman.Delegate>
	{
		public delegate void Delegate();
	}
}
