/*
 * Static events that announce player profile changes: profile update, level up, new day, daily
 * bonus claim and storage change. Each nested delegate fixes what listeners receive, such as the
 * storage total, capacity and capacity ratio.
 */
namespace Logic.PlayerProfile.Events
{
	public class PlayerProfileUpdatedEvent : Core.EventSystem.StaticEvent<PlayerProfileUpdatedEvent.Delegate>
	{
		public delegate void Delegate();
	}
	
	public class LevelUpEvent : Core.EventSystem.StaticEvent<LevelUpEvent.Delegate, int>
	{
		public delegate void Delegate(int lvl);
	}
	
	public class NewDayEvent : Core.EventSystem.StaticEvent<NewDayEvent.Delegate, int>
	{
		public delegate void Delegate(int days);
	}
	
	public class DailyBonusClaimed : Core.EventSystem.StaticEvent<DailyBonusClaimed.Delegate>
	{
		public delegate void Delegate();
	}
	
	public class StorageUpdatedEvent : Core.EventSystem.StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>
	{
		public delegate void Delegate(int countTotal, int capacity, float capacityRatio);
	}
}
