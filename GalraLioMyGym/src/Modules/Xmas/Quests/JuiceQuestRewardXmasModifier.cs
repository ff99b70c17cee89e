/*
 * Reward modifier for juice quests. When the player meets the level gate and the timeline is in
 * its reward window, it passes the accumulated rewards to an extra-reward generator built from the
 * juicer id.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class JuiceQuestRewardXmasModifier : IQuestRewardModifier<JuiceQuestLogic>
    {
        private readonly XmasConfig config;
        private readonly IPlayerProfileManager profile;

        public JuiceQuestRewardXmasModifier(XmasTimeline xmasTimeline, XmasConfig config, IPlayerProfileManager playerProfile)
        {
            Timeline = xmasTimeline;
            this.config = config;
            this.profile = playerProfile;
        }

        public XmasTimeline Timeline { get; set; }

        public QuestRewards ApplyChangeIfNecessaryTo(JuiceQuestLogic visitorQuestLogic, QuestRewards accumulatedResult)
        {
            // Players below the config's minimum level, 8, get the rewards unchanged.
            if (profile.level < config.MinLevelToParticipate) {
                return accumulatedResult;
            }

            // The window is after the event start and up to and including the soft end.
            if (Timeline.ItsTimeToModifyQuestsRewards == false) {
                return accumulatedResult;
            }

            var extraRewardGenerator = new XmasExtraRewardGenerator(visitorQuestLogic.JuicerId);

            return extraRewardGenerator.AddExtraReward(accumulatedResult, 1);
        }
    }
}
