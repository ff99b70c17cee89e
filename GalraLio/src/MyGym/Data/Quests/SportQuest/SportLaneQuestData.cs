/*
 * Sport quest variant that adds its own claimed flag.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public class SportLaneQuestData : SportQuestData
	{
		[JsonProperty]
		public bool isQuestClaimed = false;
	}
}
