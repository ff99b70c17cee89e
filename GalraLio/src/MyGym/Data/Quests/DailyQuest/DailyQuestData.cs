/*
 * Serializable daily quest: its kind, goal, the related id, exercise, equipment and complexity,
 * plus the reward resource, coins and experience. The constructor fixes the base quest type to
 * Daily.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Data.Quests.DailyQuest
{
	[JsonObject(MemberSerialization.OptIn, IsReference=true)] 
	public class DailyQuestData : BaseQuestData
	{
		[JsonProperty] 
		public DailyQuestType dailyQuestType;
		[JsonProperty]
		public int iterationsGoal;
		[JsonProperty]
		public int relatedId;
		[JsonProperty]
		public Exercise exercise;
		[JsonProperty]
		public EstateType equipment;
		[JsonProperty]
		public float complexity;
		[JsonProperty]
		public ResourceType rewardResource;
		/// <summary>
		/// Both reward amounts start at -1 rather than 0 until something assigns them.
		/// </summary>
		[JsonProperty]
		public int rewardCoins = -1;
		[JsonProperty]
		public int rewardExp = -1;


		//-------------------------------------------------------------------------------------------------------------
        public DailyQuestData()
			: base(QuestType.Daily)
		{
		}

    }
}
