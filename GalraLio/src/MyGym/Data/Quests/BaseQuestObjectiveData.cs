/*
 * Common progress counters, done and goal, for quest objectives. OptOut serializes every public
 * field.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests
{
	[JsonObject(MemberSerialization.OptOut)]
	public abstract class BaseQuestObjectiveData
	{
		public int iterationsDone;
		public int iterationsGoal;

		protected BaseQuestObjectiveData() { }
	}
}
