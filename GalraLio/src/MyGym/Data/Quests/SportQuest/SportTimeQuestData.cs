/*
 * Sport quest variant that carries an extra timer, newQuestTimer.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public class SportTimeQuestData : SportQuestData
	{
		[JsonProperty]
		public TimerFloat newQuestTimer;
	}
}
