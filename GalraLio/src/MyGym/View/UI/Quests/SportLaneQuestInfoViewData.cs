/*
 * Builds the display data for a sport lane quest panel from the quest, the sportsman manager and
 * the lane quest logic. The generic base constructor runs first. It fills quest name, completion
 * state, per-objective counters with icons, and reward icons and amounts. The lane subclass then
 * overrides the header, reward and claim visibility and cooldown texts according to the lane quest
 * state.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests
{
    public class SportLaneQuestInfoViewData : BaseSportQuestInfoViewData<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
    {
        public string bubbleText;
        public string laneQuestHeaderText;
        
        public bool isRewardsHidden;
        public bool isCompletedLabelShown;

        public string cooldownResultDescription;
        public bool showCooldownQuestInfo;

        public SportLaneQuestInfoViewData(SingleSportLaneQuest quest, LogicSportsmen sportsmanManager, LaneQuestLogic laneQuest)
            : base(quest, sportsmanManager)
        {
            currentStateTimer = laneQuest.currentStateTimer;
            // Tutorial and ProgressAccumulation set identical values. Any other state matches no
            // case, so the lane flags keep their defaults (false, null) and the base values stand.
            switch (laneQuest.state)
            {
                case LaneQuestState.Tutorial:
                    isRewardsHidden = false;
                    showCooldownQuestInfo = false;
                    isObjectivesCountShowing = true;
                    laneQuestHeaderText = Loc.Get("laneQuestApplyForChamp");
                    break;
                case LaneQuestState.ProgressAccumulation:
                    isRewardsHidden = false;
                    showCooldownQuestInfo = false;
                    isObjectivesCountShowing = true;
                    laneQuestHeaderText = Loc.Get("laneQuestApplyForChamp");
                    break;
                case LaneQuestState.WaitForNewQuests:
                    isRewardsHidden = true;
                    showCooldownQuestInfo = true;
                    isObjectivesCountShowing = false;
                    // Runs after the base constructor has finished, so it replaces the base values
                    // for the claim button and quest name; the claim button stays off in this
                    // state even for an unclaimed quest.
                    isClaimButtonEnabled = false;
                    questName = "Next objectives";
                    laneQuestHeaderText = Loc.Get("laneQuestEventsEnded");
                    // A failed last accumulation phase repeats the events-ended text here;
                    // otherwise the success header is used.
                    cooldownResultDescription = laneQuest.isLastProgressAccumulationFailed
                        ? Loc.Get("laneQuestEventsEnded")
                        : Loc.Get("laneQuestSuccessHeader");
                    break;
            }
            // Set after the switch, so it follows the claimed flag in every state.
            isCompletedLabelShown = quest.Claimed;
        }
    }
    
    public abstract class BaseSportQuestInfoViewData<TQuestData, TObjectiveLogic, TObjectiveData> 
        where TQuestData : SportQuestData 
        where TObjectiveLogic : SportObjectiveLogic<TObjectiveData> 
        where TObjectiveData : SportObjectiveData
    {
        public string questName;
        public string buyButtonText;
        public bool isHelpButtonEnabled;
        public bool isClaimButtonEnabled;
        public int objectivesCount;
        public bool isBuyButtonInteractable;
        public bool isObjectivesCountShowing;
        public bool isCompleted;
        public SportQuestObjectiveViewData[] objectives;
        public bool isQuestClaimed;
        public int rewardsCount;
        public SportQuestRewardViewData[] rewards;
        public TimerFloat currentStateTimer;

        protected BaseSportQuestInfoViewData(SportQuest<TQuestData, TObjectiveLogic, TObjectiveData> quest, LogicSportsmen sportsmanManager)
        {
            isBuyButtonInteractable = true;
            isObjectivesCountShowing = true;
            // Sums, over all objectives, the sportsmen still missing for each goal. Each term is
            // clamped at zero, so a surplus on one objective cannot cover a shortfall on another:
            // goals 3 and 2 with counts 1 and 5 give 2 + 0 = 2, so the quest is not complete. A
            // null or empty objective list yields 0 and counts as complete.
            var remainingCount = (quest.Objectives == null || quest.Objectives.Count <= 0) 
                ? 0 
                : quest.Objectives
                .Sum(o =>
                {
                    // Each objective must be a BaseQuestObjectiveLogic of the objective data type;
                    // otherwise the as-cast gives null and reading IterationsGoal throws.
                    var iterationsGoal = (o as BaseQuestObjectiveLogic<TObjectiveData>).IterationsGoal;
                    // The completion count includes Idle, Entering and ExerciseComplete sportsmen
                    // but not InQueue ones. The per-objective counter below also includes InQueue.
                    var sportsmenCount = sportsmanManager.GetSportsmanCount(o.sportsmanType, null,
                        PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete);
                    return Mathf.Max(0, iterationsGoal - sportsmenCount);
                });

            isCompleted = remainingCount <= 0;

            // Help is offered only while the quest is incomplete and unclaimed, and claiming only
            // while it is unclaimed.
            questName = !quest.Claimed ? Loc.Get("laneQuestRequiredPros") : Loc.Get("laneQuestParticipated");
            buyButtonText = "CLAIM";
            isHelpButtonEnabled = !isCompleted && !quest.Claimed;
            isClaimButtonEnabled = !quest.Claimed;
            this.objectivesCount = quest.ObjectivesCount;
            isQuestClaimed = quest.Claimed;
            // Sized by ObjectivesCount but filled by indexing Objectives, so the two must agree.
            objectives = new SportQuestObjectiveViewData[objectivesCount];
            for (var i = 0; i < objectivesCount; i++)
            {
                var objective = quest.Objectives[i];
                var sportsmenCount = sportsmanManager.GetSportsmanCount(objective.sportsmanType, null,
                    PersonState.Idle, PersonState.Entering, PersonState.InQueue, PersonState.ExerciseComplete);
                
                var goal = (objective as BaseQuestObjectiveLogic<TObjectiveData>).IterationsGoal;
                // The icon is the sportsmen icon at the index of the sportsman type. Before
                // claiming, the counter shows current/goal in one color while short of the goal
                // and the other once reached; for example, 1 of 3 gives "1/3" in the first. After
                // claiming, it shows goal/goal in the second color whatever the current count.
                objectives[i] = new SportQuestObjectiveViewData
                {
                    icon = Core.Assets.SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)objective.sportsmanType].sprite,
                    countText = string.Format("<color={0}>{1}/{2}</color>",
                        sportsmenCount < goal && !quest.Claimed ? "#ff8c8dFF" : "#A7E500FF",
                        !quest.Claimed ? sportsmenCount : goal,
                        goal)
                };
            }

            // With no rewards, rewardsCount stays 0 and rewards stays null.
            if (quest.rewards != null)
            {
                rewardsCount = quest.rewards.Length;
                rewards = new SportQuestRewardViewData[rewardsCount];
                for (var i = 0; i < rewardsCount; i++)
                {
                    rewards[i] = new SportQuestRewardViewData();
                    // Each reward type maps to its icon; an unlisted type throws
                    // ArgumentOutOfRangeException and aborts building the view data.
                    switch (quest.rewards[i].rewardType)
                    {
                        case SportQuestRewardType.Coin:
                            rewards[i].icon = Core.Assets.SingletonResource<GUICollections>.instance.GetSpriteCoins();
                            break;
                        case SportQuestRewardType.Resource:
                            rewards[i].icon = Core.Assets.SingletonResource<GUICollections>.instance.GetSprite(quest.rewards[i].itemId);
                            break;
                        case SportQuestRewardType.Experience:
                            rewards[i].icon = Core.Assets.SingletonResource<GUICollections>.instance.GetSpriteExp();
                            break;
                        case SportQuestRewardType.FitPoints:
                            rewards[i].icon = Core.Assets.SingletonResource<GUICollections>.instance.commonIcons.array[5];
                            break;
                        case SportQuestRewardType.Fitbucks:
                            rewards[i].icon = Core.Assets.SingletonResource<GUICollections>.instance.GetSpriteBucks();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    rewards[i].countTxt = quest.rewards[i].count.ToString();
                }
            }
        }
    }
}
