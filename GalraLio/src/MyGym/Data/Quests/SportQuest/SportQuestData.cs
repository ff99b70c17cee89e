/*
 * Base data for sport quests, a type id and a reward array, plus sport objectives that order
 * themselves by goal. Every sport quest is constructed with the Sport quest type.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public abstract class SportQuestData : BaseQuestData
	{
		[JsonProperty]
		public string questTypeId = string.Empty;
		/// <summary>
		/// Starts as an empty array, so reward loops need no null check on a fresh quest.
		/// </summary>
		[JsonProperty]
		public SportQuestReward[] rewards = new SportQuestReward[0];

		//-------------------------------------------------------------------------------------------------------------
        public SportQuestData()
			: base(QuestType.Sport)
		{
			this.questTypeId = string.Empty;
		}
	}


	//=================================================================================================================
	public class SportObjectiveData : BaseQuestObjectiveData, System.IComparable<SportObjectiveData>
	{
		[JsonProperty]
		public SportsmanType sportsmanType;

		//-------------------------------------------------------------------------------------------------------------
		public int CompareTo(SportObjectiveData other)
		{
			// Sorts ascending by iterationsGoal: goals 5 and 3 give 2, so the goal-5 objective
			// sorts after the goal-3 one. Very large opposite-sign goals could overflow the
			// subtraction.
			return this.iterationsGoal - other.iterationsGoal;
		}
	}
}
