/*
 * Static event type that carries a claimed LaneQuestLogic and its integer index to listeners with
 * the matching Delegate signature.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;

namespace GalraLio.MyGym.Logic.Quests.Events {
	public class LaneQuestClaimedEvent : StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int> {
		public delegate void Delegate (LaneQuestLogic quest, int questIndex);

		public LaneQuestClaimedEvent () {
		}
	}
}
