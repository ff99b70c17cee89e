/*
 * Display states of a daily quest slot: new, in progress, cooldown or ready to claim.
 */
namespace GalraLio.MyGym.View.UI.Windows.Quests
{
	public enum DailyQuestState
	{
		New,
		InProgress,
		Cooldown,
		ReadyToClaim
	}
}
