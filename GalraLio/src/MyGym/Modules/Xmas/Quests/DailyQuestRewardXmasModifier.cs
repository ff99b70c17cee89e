/*
 * Adds a possible Xmas currency item to a daily quest's rewards, under the same level and timeline
 * checks as the other quest modifiers. Here the seed is the quest type rather than a per-quest id,
 * so every quest of one type gets the same outcome, and the amount also depends on the type.
 */
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class DailyQuestRewardXmasModifier : IQuestRewardModifier<DailyQuest>
    {
        private readonly XmasConfig config;
        private readonly IPlayerProfileManager profile;

        public DailyQuestRewardXmasModifier(XmasTimeline xmasTimeline, XmasConfig config, IPlayerProfileManager playerProfile)
        {
            this.config = config;
            profile = playerProfile;
            Timeline = xmasTimeline;
        }

        public XmasTimeline Timeline { get; set; }

        public QuestRewards ApplyChangeIfNecessaryTo(DailyQuest visitorQuestLogic, QuestRewards accumulatedResult)
        {
            if (profile.level < config.MinLevelToParticipate)
                return accumulatedResult;
            if (!Timeline.ItsTimeToModifyQuestsRewards)
                return accumulatedResult;
            // The DailyQuest type adds 10 units, and any other type adds 3.
            var quantity = visitorQuestLogic.DailyQuestType == DailyQuestType.DailyQuest ? 10 : 3;
            // The hash code of an enum value depends only on that value, so the seed does not
            // differ between quests of the same type.
            var generator = new XmasExtraRewardGenerator(visitorQuestLogic.DailyQuestType.GetHashCode());
            return generator.AddExtraReward(accumulatedResult, quantity);
        }
    }
}
