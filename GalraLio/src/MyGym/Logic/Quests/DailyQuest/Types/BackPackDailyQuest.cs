/*
 * Quest that progresses when the player claims other daily quests. While subscribed, each claim
 * signal for a quest of any type other than the backpack type completes one step, so claiming
 * backpack quests does not advance it. It has no icon, and PerformHint always reports Error.
 */
using GalraLio.Common.StrangeIoC;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using UnityEngine;
using Loc = GalraLio.MyGym.Data.Loc;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class BackPackDailyQuest : Logic.Quests.DailyQuest.DailyQuest
    {
        public BackPackDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        [Inject]
        public QuestClaimed<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest, DailyQuestData> DailyQuestClaimed { get; set; }
        public override DailyQuestType DailyQuestType => DailyQuestType.DailyQuest;
        public override string Title => Loc.Get("dailyQuestTypeDailyQuestQuestSubTitle");
        public override Sprite Icon => null;

        public override QuestHintResult PerformHint()
        {
            return QuestHintResult.Error;
        }

        public override void Subscribe()
        {
            DailyQuestClaimed.AddListener(OnDailyQuestClaimed);
        }

        private void OnDailyQuestClaimed(Logic.Quests.DailyQuest.DailyQuest dailyQuest)
        {
            // Skipping its own type keeps a claimed backpack quest from counting toward another
            // one.
            if (dailyQuest.DailyQuestType != GalraLio.MyGym.Data.Quests.DailyQuest.DailyQuestType.DailyQuest) {
                CompleteStep();
            }
        }

        public override void Unsubscribe()
        {
            DailyQuestClaimed.RemoveListener(OnDailyQuestClaimed);
        }
    }
}
