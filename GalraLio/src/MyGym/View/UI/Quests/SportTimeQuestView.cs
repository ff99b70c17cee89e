/*
 * Sport-time quest window view that wires four buttons to events in Awake. It shows either a
 * countdown to the next quest or the current quest's objectives and rewards. SetQuestInfo picks
 * the mode by whether a new-quest timer is supplied. Update then redraws the remaining time each
 * frame and, once it reaches zero, clears the timer, resets the texts and raises onTimerFinished a
 * single time.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.View.UI.Quests
{
	public class SportTimeQuestView : UIBaseView
	{
		public event Action onClaimButtonPressed;
		public event Action onHelpButtonPressed;
		public event Action onTimerFinished;
		public event Action onSkipWaitingForNewQuest;

		private TimerFloat waitForNewQuestTimer;

		private LaneQuestObjectivesList objectivesList;
		private LaneQuestRewardsList rewardsList;

		protected void Awake()
		{
			base.Awake();

			// Both lists are built under named child transforms, using the given item paths.
			objectivesList = UIViewSubListFactory<LaneQuestObjectivesList, LaneQuestObjectiveItem>.CreateUiList(
				genericView.GetTransform("objectivesRoot", false), "UI/ListViewItems/QuestObjectiveItem");
			rewardsList = UIViewSubListFactory<LaneQuestRewardsList, LaneQuestRewardItem>.CreateUiList(
				genericView.GetTransform("rewardsRoot", false), "UI/ListViewItems/QuestRewardItem");

			// Closing calls the optional user-close callback before Hide.
			genericView.SetButtonCallback("btnClose", () =>
			{
				if (OnClosedByUserClick_Callback != null)
				{
					OnClosedByUserClick_Callback();
				}
				Hide();
			});

			genericView.SetButtonCallback("helpButton", () =>
			{
				if (onHelpButtonPressed != null)
				{
					onHelpButtonPressed();
				}
			});

			genericView.SetButtonCallback("claimButton", () =>
			{
				if (onClaimButtonPressed != null)
				{
					onClaimButtonPressed();
				}
			});

			genericView.SetButtonCallback("skipWaiting", () =>
			{
				if (onSkipWaitingForNewQuest != null)
				{
					onSkipWaitingForNewQuest();
				}
			});
		}

		public override WindowType Type
		{
			get { return new WindowTypes.SportTimeQuest(); }
		}

		public void SetQuestInfo(SportTimeQuestInfoViewData viewData)
		{
			genericView.SetText("buyCompleteButtonText", viewData.buyButtonText);
			genericView.SetActive("helpButton", viewData.isHelpButtonEnabled);
			genericView.SetActive("claimButton", viewData.isClaimButtonEnabled);
			genericView.SetActive("skipWaiting", viewData.isSkipWaitingEnable);

			// A timer means waiting mode: the lists are emptied and the texts are left to Update.
			if (viewData.newQuestTimer != null)
			{
				waitForNewQuestTimer = viewData.newQuestTimer;
				objectivesList.UpdateItemsCount(0);
				rewardsList.UpdateItemsCount(0);
			}
			else
			{
				// Dropping any old timer stops Update from overwriting the quest texts.
				waitForNewQuestTimer = null;
				genericView.SetText("manQuote", "To be the Best\nYou Have to be Fast");
				genericView.SetText("timeText", "1d");
				objectivesList.SetObjectives(viewData);
				rewardsList.SetReward(viewData);
			}
		}

		private void Update()
		{
			if (waitForNewQuestTimer != null)
			{
				// Clearing the timer first makes the finish event fire only once.
				if (waitForNewQuestTimer.secondsToFinish <= 0)
				{
					waitForNewQuestTimer = null;
					genericView.SetText("manQuote", "To be the Best\nYou Have to be Fast");
					genericView.SetText("timeText", "1d");

					if (onTimerFinished != null)
					{
						onTimerFinished();
					}
				}
				else
				{
					// Otherwise the countdown text is rebuilt from the remaining time every frame.
					string value = PrintHelper.GetTimeString(waitForNewQuestTimer.timeSpan);
					genericView.SetText("timeText", value);
					genericView.SetText("manQuote", "Time to train!");
				}
			}
		}
	}
}
