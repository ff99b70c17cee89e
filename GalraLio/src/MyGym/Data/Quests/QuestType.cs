/*
 * Four quest kinds: visitor, daily, sport and juice.
 */
namespace GalraLio.MyGym.Data.Quests
{
	public enum QuestType
	{
		Visitor, Daily, Sport, Juice
	}
}
