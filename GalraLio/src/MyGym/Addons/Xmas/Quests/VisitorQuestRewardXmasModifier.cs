/*
 * Adds a possible Xmas currency item to a visitor quest's rewards, after the same level and
 * timeline checks as the juicer modifier. The visitor id seeds the generator, so the outcome is
 * fixed per visitor, and the quantity is one.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Visitor;

namespace GalraLio.MyGym.Addons.Xmas.Quests
{
    public class VisitorQuestRewardXmasModifier : IQuestRewardModifier<VisitorQuestLogic>
    {
        private readonly XmasConfig config;
        private readonly IPlayerProfileManager profile;

        public VisitorQuestRewardXmasModifier(XmasTimeline xmasTimeline, XmasConfig config,
            IPlayerProfileManager playerProfile)
        {
            Timeline = xmasTimeline;
            this.config = config;
            profile = playerProfile;
        }

        public XmasTimeline Timeline { get; set; }

        public QuestRewards ApplyChangeIfNecessaryTo(VisitorQuestLogic visitorQuestLogic,
            QuestRewards accumulatedResult)
        {
            // Players below the minimum level, or calls made outside the reward window, get the
            // accumulated rewards back untouched.
            if (profile.level < config.MinLevelToParticipate)
                return accumulatedResult;
            if (!Timeline.ItsTimeToModifyQuestsRewards)
                return accumulatedResult;
            // VisitorId is the seed, so the same visitor always gets the same extra item or none.
            var generator = new XmasExtraRewardGenerator(visitorQuestLogic.VisitorId);
            return generator.AddExtraReward(accumulatedResult, 1);
        }
    }
}
