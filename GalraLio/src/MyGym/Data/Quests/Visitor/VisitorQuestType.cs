/*
 * Visitor quest kinds, where None comes last, so it is 2, not zero.
 */
namespace GalraLio.MyGym.Data.Quests.Visitor
{
    public enum VisitorQuestType
    {
        Exercise, Stats, None
    }
}
