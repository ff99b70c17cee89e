/*
 * Quest objective progress counters; OptOut serializes every public field unless excluded.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests
{
    [JsonObject(MemberSerialization.OptOut)]
    public abstract class BaseQuestObjectiveData
    {
        public int iterationsDone;
        public int iterationsGoal;
    }
}
