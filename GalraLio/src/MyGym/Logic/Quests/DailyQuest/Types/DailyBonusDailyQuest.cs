/*
 * Quest for claiming the daily bonus. While subscribed, each DailyBonusClaimed static event
 * completes a step. The hint opens the daily bonus window only when a bonus can be claimed now.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using Common_StrangeIoC = GalraLio.Common.StrangeIoC;
using Loc = GalraLio.MyGym.Data.Loc;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class DailyBonusDailyQuest : Logic.Quests.DailyQuest.DailyQuest
    {
        public DailyBonusDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers) {}

        [Common_StrangeIoC.Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        public override DailyQuestType DailyQuestType => DailyQuestType.ClaimDailyReward;
        public override string Title => Loc.Get("dailyQuestTypeClaimDailyRewardQuestSubTitle");
        public override Sprite Icon => Icons.General.DailyBonus;

        public override void Subscribe()
        {
            // The handler sits on a static event, so the quest stays referenced and keeps
            // receiving events until Unsubscribe removes it.
            StaticEvent<DailyBonusClaimed.Delegate>.Event += OnDailyBonusClaimedEvent;
        }

        private void OnDailyBonusClaimedEvent()
        {
            CompleteStep();
        }

        public override void Unsubscribe()
        {
            StaticEvent<DailyBonusClaimed.Delegate>.Event -= OnDailyBonusClaimedEvent;
        }

        public override QuestHintResult PerformHint()
        {
            // Reports Error instead of opening the window when no bonus is available.
            if (!LogicQuests.dailyBonusNew.IsAvailable())
                return QuestHintResult.Error;
            
            WindowRequestSignal.Dispatch(WindowTypes.DailyBonus);
            return QuestHintResult.Ok;
        }
    }
}
