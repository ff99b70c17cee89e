using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public struct SportQuestReward : System.IComparable<SportQuestReward>
	{
		public SportQuestRewardType rewardType;
		public StorableType itemId;
		public int count;

		//-------------------------------------------------------------------------------------------------------------
		public int CompareTo(SportQuestReward other)
		{
			// Orders rewards by the numeric order of the reward-type enum only; the item and count
			// do not affect the order.
			return (int)this.rewardType - (int)other.rewardType;	
		}
	}
}
