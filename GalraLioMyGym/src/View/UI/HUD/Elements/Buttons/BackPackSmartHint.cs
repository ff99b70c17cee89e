/*
 * Hint button for the BackPack daily quest: once that quest is completed but unclaimed, it calls
 * TryShow after a delay. A click asks the LootboxView to collect. Subscribe listens for quest
 * completion and also checks the current BackPack quest at once, so a quest finished earlier still
 * triggers the hint.
 */
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Logic.Rewards.Lootboxes.Definitions;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class BackPackSmartHint : SmartHintButton
    {
        /// <summary>
        /// Range limits the inspector slider to 1 to 5 seconds; the DelayedCall below waits this
        /// long.
        /// </summary>
        [UsedImplicitly] [EditorAssigned] [SerializeField] [Range(1, 5)]
        protected float delay = 3;

        [UsedImplicitly] [EditorAssigned] [SerializeField]
        private LootboxView viewModel = null;

        private bool disposed;

        private bool isOpening;

        [Inject]
        public LogicQuests Quests { get; set; }

        [Inject]
        public QuestCompleted<DailyQuest, DailyQuestData> QuestCompleted { get; set; }

        public override void OnClick()
        {
            viewModel.TryCollect();
        }

        private void OnQuestCompleted(DailyQuest dailyQuest)
        {
            CheckQuest(dailyQuest);
        }

        protected override void Subscribe()
        {
            QuestCompleted.AddListener(OnQuestCompleted);

            // First throws if the daily quest list has no BackPack quest.
            var backPackQuest =
                Quests.DailyQuests.Quests.First(q => q.DailyQuestType == DailyQuestType.BackPack);

            CheckQuest(backPackQuest);
        }

        private void CheckQuest(DailyQuest dailyQuest)
        {
            if (dailyQuest.DailyQuestType == DailyQuestType.BackPack && dailyQuest.Completed && !dailyQuest.Claimed)
            {
                // isOpening is never cleared here, so at most one delayed show is scheduled per
                // instance.
                if (isOpening)
                {
                    return;
                }

                isOpening = true;

                // The delayed call still fires after Unsubscribe; the disposed check keeps TryShow
                // from running on an unsubscribed hint.
                DOVirtual.DelayedCall(delay,
                    () =>
                    {
                        if (!disposed)
                        {
                            TryShow();
                        }
                    });
            }
        }

        protected override void Init()
        {
        }

        protected override void Unsubscribe()
        {
            QuestCompleted.RemoveListener(OnQuestCompleted);

            disposed = true;
        }
    }
}
