using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.SportQuest;

namespace GalraLio.MyGym.View.UI.Quests
{
	/// <summary>
	/// What the sport time quest window shows: the quest's objectives and rewards, or, once it is
	/// claimed, the timer until the next quest and its skip.
	/// </summary>
	public class SportTimeQuestInfoViewData : BaseSportQuestInfoViewData<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
	{
		/// <summary>
		/// Set while the window waits for the next quest.
		/// </summary>
		public TimerFloat newQuestTimer;

		public bool isSkipWaitingEnable;

		public SportTimeQuestInfoViewData(SingleSportTimeQuest quest, LogicSportsmen sportsmanManager) : base(quest, sportsmanManager)
		{
			newQuestTimer = quest.newQuestTimer;
			isSkipWaitingEnable = newQuestTimer != null;
		}
	}
}
