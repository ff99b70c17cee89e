/*
 * Static event type carrying a flag for whether to show a warning first.
 */
namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
	using GalraLio.MyGym.Core.EventSystem;

	public class StorageIsFull : StaticEvent<StorageIsFull.Delegate, bool>
	{
		public delegate void Delegate(bool showWarningFirst);
	}
}
