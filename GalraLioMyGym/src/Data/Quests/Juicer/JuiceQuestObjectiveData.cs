/*
 * Juice quest objective: which storable juice to deliver and how much.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Quests.Juicer
{
    public class JuiceQuestObjectiveData : BaseQuestObjectiveData
    {
        public StorableType juiceId;
        public int amount;
    }
}
