/*
 * Person info extended with juice quest data.
 */
using GalraLio.MyGym.Data.Quests.Juicer;

namespace GalraLio.MyGym.Data.Person.Info
{
    public interface IPersonJuicerInfo : IPersonInfo
    {
        JuiceQuestData juiceQuestData { get; }
    }
}
