/*
 * Reward modifier for visitor quests. If the player has reached the Xmas level gate and the
 * timeline allows reward changes, it adds an extra reward through a generator built from the
 * visitor id.
 */
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Visitor;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class VisitorQuestRewardXmasModifier : IQuestRewardModifier<VisitorQuestLogic>
    {
        private readonly XmasConfig config;
        private readonly IPlayerProfileManager profile;

        public VisitorQuestRewardXmasModifier(XmasTimeline xmasTimeline, XmasConfig config, IPlayerProfileManager playerProfile)
        {
            Timeline = xmasTimeline;
            this.config = config;
            this.profile = playerProfile;
        }

        public XmasTimeline Timeline { get; set; }

        public QuestRewards ApplyChangeIfNecessaryTo(VisitorQuestLogic visitorQuestLogic, QuestRewards accumulatedResult)
        {
            // Below level 8, the config's minimum, the accumulated rewards pass through untouched.
            if (profile.level < config.MinLevelToParticipate) {
                return accumulatedResult;
            }

            // Reward changes are allowed only after the event start and through the soft end.
            if (Timeline.ItsTimeToModifyQuestsRewards == false) {
                return accumulatedResult;
            }

            var extraRewardGenerator = new XmasExtraRewardGenerator(visitorQuestLogic.VisitorId);

            return extraRewardGenerator.AddExtraReward(accumulatedResult, 1);
        }
    }
}
