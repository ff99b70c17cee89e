/*
 * Outcome of a quest hint. Ok marks it performed with no error key; Error leaves HintPerformed
 * false and carries a localization key.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public struct QuestHintResult
	{
		public bool HintPerformed;
		public string ErrorLocId;

		public static QuestHintResult Ok
		{
			get
			{
				return new QuestHintResult
				{
					ErrorLocId = null,
					HintPerformed = true
				};
			}
		}

		public static QuestHintResult Error
		{
			get
			{
				return new QuestHintResult
				{
					ErrorLocId = "cantCompleteDailyQuest"
				};
			}
		}
	}
}
