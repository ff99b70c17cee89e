/*
 * Contract notified with both the old and the new quest when a daily quest is replaced.
 */
namespace GalraLio.MyGym.View.UI.Windows.Quests {
	using Logic.Quests.DailyQuest;

	public interface IDailyQuestPanelViewModel
	{
		void OnDailyQuestReplaced(DailyQuest oldOne, DailyQuest newOne);
	}
}
