using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.View.UI.Quests
{
	/// <summary>
	/// Turns a lane quest's state into the texts and flags the lane quest screen shows; fields left
	/// unset keep the values the base constructor gave them.
	/// </summary>
	public class SportLaneQuestInfoViewData : BaseSportQuestInfoViewData<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
	{
		/// <summary>
		/// Bubble text in Nei's dialog panel
		/// </summary>
		public string bubbleText;

		/// <summary>
		/// Special header of lane quest info
		/// </summary>
		public string laneQuestHeaderText;

		/// <summary>
		/// Is rewards hidden or not
		/// (e.g. hide rewards on chain quest complete)
		/// </summary>
		public bool isRewardsHidden;

		/// <summary>
		/// Progress of this reward sequence is completed or not
		/// </summary>
		public bool isCompletedLabelShown;

		/// <summary>
		/// Cooldown result description
		/// </summary>
		public string cooldownResultDescription;

		public bool showCooldownQuestInfo;

		public ISkippable skippable;

		public TimerFloat DurationTimer;

		public SportLaneQuestInfoViewData(SingleSportLaneQuest quest, LogicSportsmen sportsmanManager, LaneQuestLogic laneQuest, ISkippable skippable, TimerFloat durationTimer) : base(quest, sportsmanManager)
		{
			this.skippable = skippable;
			this.DurationTimer = durationTimer;

			// Only the three listed states are handled; any other state leaves the header,
			// cooldown text and flags at their defaults.
			switch (laneQuest.State)
			{
				case LaneQuestState.Tutorial:
					laneQuestHeaderText = MyGym.Data.Loc.Get("laneQuestApplyForChamp");
					showCooldownQuestInfo = false;
					isRewardsHidden = false;
					isObjectivesCountShowing = true;
					break;
				case LaneQuestState.ProgressAccumulation:
					laneQuestHeaderText = MyGym.Data.Loc.Get("laneQuestApplyForChamp");
					showCooldownQuestInfo = false;
					isRewardsHidden = false;
					isObjectivesCountShowing = true;
					break;
				case LaneQuestState.WaitForNewQuests:
					laneQuestHeaderText = MyGym.Data.Loc.Get("laneQuestEventsEnded");
					// Shows the events-ended text when the last accumulation failed, otherwise the
					// success header.
					cooldownResultDescription = laneQuest.IsLastProgressAccumulationFailed ? MyGym.Data.Loc.Get("laneQuestEventsEnded") : MyGym.Data.Loc.Get("laneQuestSuccessHeader");
					questName = "Next objectives";
					showCooldownQuestInfo = true;
					isRewardsHidden = true;
					isClaimButtonEnabled = false;
					isObjectivesCountShowing = false;
					break;
			}

			// Set after the switch, so a claimed quest shows the completed label whatever its
			// state.
			isCompletedLabelShown = quest.Claimed;
		}
	}
}
