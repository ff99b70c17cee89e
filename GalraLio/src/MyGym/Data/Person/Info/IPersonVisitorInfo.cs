/*
 * Person info extended with visitor quest data.
 */
using GalraLio.MyGym.Data.Quests.Visitor;

namespace GalraLio.MyGym.Data.Person.Info
{
    public interface IPersonVisitorInfo : IPersonInfo
    {
        VisitorQuestData visitorQuestData { get; }
    }
}
