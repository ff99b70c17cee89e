/*
 * Objective of a juice quest: which juice and how much, on top of the shared done and goal
 * counters.
 */
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Data.Quests.Juicer
{
	//----------------------------------------------------------------------------------------------------
	public class JuiceQuestObjectiveData : BaseQuestObjectiveData
	{
		public ResourceType juiceId;
		public int amount;
    }
}
