using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
	/// <summary>
	/// The sport time quest window: its claim button claims the quest (buying the missing
	/// sportsmen with bucks when some are missing), its skip button skips the wait for the next
	/// quest, and the window is refreshed when it shows, when the quest is claimed and when the
	/// wait ends.
	/// </summary>
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Time Quest")]
	[DisallowMultipleComponent]
	public class SportTimeQuestPresenter : BasePresenter<SportTimeQuestPresenter, SportTimeQuestLogic>
	{
		SportTimeQuestView View => gui.sportTimeQuest;

		public override void Subscribe(SportTimeQuestLogic timeQuestLogic)
		{
			base.Subscribe(timeQuestLogic);
			View.onClaimButtonPressed += Claim;
			View.onSkipWaitingForNewQuest += SkipTimer;
			View.onTimerFinished += UpdateQuestView;
			View.OnShow_Callback += UpdateQuestView;
			logic.onQuestClaimed += UpdateQuestView;
		}

		public override void Unsubscribe(SportTimeQuestLogic timeQuestLogic)
		{
			base.Unsubscribe(timeQuestLogic);
			if (View)
			{
				View.onClaimButtonPressed -= Claim;
				View.onSkipWaitingForNewQuest -= SkipTimer;
				View.onTimerFinished -= UpdateQuestView;
				View.OnShow_Callback -= UpdateQuestView;
			}
			logic.onQuestClaimed -= UpdateQuestView;
			logic = null;
		}

		protected override UIBaseView GetView()
		{
			return View;
		}

		/// <summary>
		/// A failed claim (storage full, too few bucks) is only logged; the logic has already told
		/// the player about a full storage.
		/// </summary>
		void Claim()
		{
			try
			{
				if (logic.GetNeededSportsmensCount(logic.quest) > 0)
					logic.BuyCompleteAndClaim();
				else
					logic.Claim();
			}
			catch (System.Exception e)
			{
				Debug.LogError("Something wrong with claiming of time quest: " + e);
			}
		}

		void SkipTimer()
		{
			try
			{
				logic.SkipTimer();
			}
			catch (System.Exception e)
			{
				Debug.LogError("Something wrong with skipping of time quest timer: " + e);
			}
		}

		void UpdateQuestView()
		{
			var quest = logic.quest;
			if (quest != null)
				View.SetQuestInfo(new SportTimeQuestInfoViewData(quest, logic.sportsmanManager));
		}
	}
}
