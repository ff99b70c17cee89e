using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	/// <summary>
	/// Static event with no arguments, raised when an ad is watched.
	/// </summary>
	public class WatchAd : StaticEvent<WatchAd.Delegate>
	{
		public delegate void Delegate();
	}
}
