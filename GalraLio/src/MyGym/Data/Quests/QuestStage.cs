/*
 * Quest progression: New, InProgress, then Completed.
 */
namespace GalraLio.MyGym.Data.Quests
{
	public enum QuestStage
	{
		New,
		InProgress,
		Completed
	}
}
