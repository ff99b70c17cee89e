using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// What other presenters may ask of the quests presenter: a character's visitor or juice
    /// quest, and whether a tutorial is running.
    /// </summary>
    public interface IQuestsInteractionProvider
    {
        bool isTutorialRunning { get; }
        VisitorQuestLogic GetVisitorQuest(int characterId);
        JuiceQuestLogic GetJuiceQuest(int characterId);
    }
}
