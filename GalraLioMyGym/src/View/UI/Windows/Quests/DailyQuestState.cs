/*
 * The states a daily quest can be in, from new through to ready to claim.
 */
namespace GalraLio.MyGym.View.UI.Windows.Quests {
	public enum DailyQuestState {
		New,
		InProgress,
		Cooldown,
		ReadyToClaim,
	}
}
