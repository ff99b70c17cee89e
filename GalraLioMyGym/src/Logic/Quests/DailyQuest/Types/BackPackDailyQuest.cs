/*
 * A daily quest that advances one step each time a daily quest of any other type is claimed, and
 * it has no icon and no hint. Subscribe attaches its handler to the injected claim signal and
 * Unsubscribe detaches it, so the two must be paired for the quest to stop counting.
 */
#region

using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using UnityEngine;

#endregion

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class BackPackDailyQuest : DailyQuest
    {
        [Inject]
        public QuestClaimed<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest, DailyQuestData> DailyQuestClaimed { get; set; }

        public BackPackDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        public override DailyQuestType DailyQuestType         => DailyQuestType.BackPack;
        public override string         Title                  => Loc.Get("dailyQuestTypeDailyQuestQuestSubTitle");
        public override Sprite         Icon                   => null;
        
        /// <summary>
        /// There is no hint for this quest type, so the Error result is returned unconditionally.
        /// </summary>
        public override QuestHintResult PerformHint()         => QuestHintResult.Error;


        public override void Subscribe()
        {
            DailyQuestClaimed.AddListener(OnDailyQuestClaimed);
        }

        private void OnDailyQuestClaimed(global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest dailyQuest)
        {
            // Claims of BackPack quests are skipped, so claiming this quest or another of its kind
            // never counts toward its own progress.
            if(dailyQuest.DailyQuestType != DailyQuestType.BackPack)
                CompleteStep();
        }

        public override void Unsubscribe()
        {
            DailyQuestClaimed.RemoveListener(OnDailyQuestClaimed);
        }
    }
}
