/*
 * Static event type carrying total count, capacity and a capacity ratio.
 */
namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
    using GalraLio.MyGym.Core.EventSystem;

    public class StorageUpdatedEvent : StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>
	{
		public delegate void Delegate(int countTotal, int capacity, float capacityRatio);
	}
}
