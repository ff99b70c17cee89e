/*
 * Makes a daily quest that advances by one step each time the static daily bonus claimed event
 * fires while it is subscribed. Its hint opens the daily bonus window when the bonus is available.
 * Otherwise the hint reports an error and opens nothing.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public class DailyBonusDailyQuest : DailyQuest
	{
		public DailyBonusDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers)
		{
		}

		[Inject] public WindowRequestSignal WindowRequestSignal { get; set; }

		public override DailyQuestType DailyQuestType => DailyQuestType.ClaimDailyReward;

		public override string Title => Loc.Get("dailyQuestTypeClaimDailyRewardQuestSubTitle");
		public override Sprite Icon => Icons.General.DailyBonus;

		public override void Subscribe()
		{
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

		/// <summary>
		/// The availability check comes first, so the window is never requested when there is no
		/// bonus to claim.
		/// </summary>
		public override QuestHintResult PerformHint()
		{
			if (!LogicQuests.DailyBonus.IsAvailable())
			{
				return QuestHintResult.Error;
			}

			WindowType wantedWindow = new global::GalraLio.MyGym.View.UI.WindowTypes.DailyBonus();
			WindowRequestSignal.Dispatch(wantedWindow);
			return QuestHintResult.Ok;
		}
	}
}
