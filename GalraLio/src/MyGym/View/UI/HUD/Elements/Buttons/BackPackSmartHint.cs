/*
 * HUD hint for the daily backpack quest. When it subscribes, and on each completed-quest signal,
 * it checks that quest; once the quest is completed but unclaimed, it shows the hint after a
 * delay. Clicking asks the daily-quests view model to claim the backpack.
 */
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using strange.extensions.signal.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.View.UI.Windows.Quests;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class BackPackSmartHint : SmartHintButton
    {
        [Inject]
        public LogicQuests Quests { get; set; }
        
        [EditorAssigned, SerializeField]
        private DailyQuestsWindowViewModel viewModel;
        
        [SerializeField, EditorAssigned, Range(1f, 5f)] 
        protected float delay = 3f;

        [Inject]
        public QuestCompleted<DailyQuest, DailyQuestData> QuestCompleted { get; set; }
        
        /// <summary>
        /// disposed stops a pending delayed show after Unsubscribe, and isOpening lets only one
        /// show be scheduled.
        /// </summary>
        private bool disposed;
        private bool isOpening;

        public override void OnClick()
        {
            viewModel.TryClaimBackpack();
        }

        private void OnQuestCompleted(DailyQuest dailyQuest)
        {
            CheckQuest(dailyQuest);
        }

        protected override void Subscribe()
        {
            QuestCompleted.AddListener(OnQuestCompleted);
            
            var backPackQuest =
                Quests.DailyQuests.Quests.First(q => q.DailyQuestType == DailyQuestType.DailyQuest);

            CheckQuest(backPackQuest);
        }

        private void CheckQuest(DailyQuest backPackQuest)
        {
            // Completed quests of any other type that arrive through the signal are ignored.
            if (backPackQuest.DailyQuestType == DailyQuestType.DailyQuest)
            {
                if (backPackQuest.Completed && !backPackQuest.Claimed)
                {
                    // isOpening is never cleared in this class, so at most one delayed show is
                    // scheduled per instance.
                    if (isOpening)
                    {
                        return;
                    }
                    
                    isOpening = true;
                    DOVirtual.DelayedCall(delay, () =>
                    {
                        // The delayed call can outlive this component's subscription, so showing
                        // is skipped if Unsubscribe has run since it was scheduled.
                        if (!disposed)
                        {
                            TryShow();
                        }
                    });
                }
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
