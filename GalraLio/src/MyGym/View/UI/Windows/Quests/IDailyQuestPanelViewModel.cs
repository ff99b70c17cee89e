/*
 * View model notified when a daily quest is replaced, receiving both the old and the new quest.
 */
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Quests.DailyQuest;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
	public interface IDailyQuestPanelViewModel
	{
		void OnDailyQuestReplaced(DailyQuest oldOne, DailyQuest newOne);
	}
}
