/*
 * Turns one sport quest, lane or time, into ready-to-show values for its quest panel. Both public
 * constructors unpack the quest into objectives, claimed flag and rewards and pass them to one
 * private constructor, so both quest kinds share the same display logic. That constructor asks the
 * sportsman manager how many sportsmen of each objective's type are around and decides completion.
 * It then fills the title, button flags, one coloured count per objective and one icon and amount
 * per reward. Nothing here updates these values when sportsmen come or go, so fresh counts need a
 * new instance.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests
{
    /// <summary>
    /// Display data for a sport quest: objective counts with colour, rewards with icons, and button
    /// states, computed once in the constructor. The type arguments tell the lane and the time
    /// quest screens apart; the lane quest is the sport quest logic this version builds from.
    /// </summary>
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
        /// <summary>
        /// One entry per quest objective, in the quest's order; list rows read it by objective
        /// index.
        /// </summary>
        public SportQuestObjectiveViewData[] objectives;
        public bool isQuestClaimed;
        public int rewardsCount;
        public SportQuestRewardViewData[] rewards;
        public TimerFloat currentStateTimer;

        protected BaseSportQuestInfoViewData(SingleSportLaneQuest quest, LogicSportsmen sportsmanManager)
            : this(quest.Objectives, quest.Claimed, quest.rewards, sportsmanManager)
        {
        }

        protected BaseSportQuestInfoViewData(SingleSportTimeQuest quest, LogicSportsmen sportsmanManager)
            : this(quest.Objectives, quest.Claimed, quest.rewards, sportsmanManager)
        {
        }

        private BaseSportQuestInfoViewData(System.Collections.Generic.List<SportObjectiveLogic<SportObjectiveData>> questObjectives, bool questClaimed, SportQuestReward[] questRewards, LogicSportsmen sportsmanManager)
        {
            // Both flags are set to true for every quest, claimed or not, and nothing below
            // changes them.
            isBuyButtonInteractable = true;
            isObjectivesCountShowing = true;
            // Sums the shortfall per objective, each clamped at 0; sportsmen waiting in the queue
            // are left out here but counted in the per-objective display below. No objectives
            // counts as complete.
            var remainingCount = (questObjectives == null || questObjectives.Count <= 0)
                ? 0
                : questObjectives.Sum(o => Mathf.Max(0, o.IterationsGoal - sportsmanManager.GetSportsmanCount(o.sportsmanType, null,
                    PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete)));

            // Example: goals 3 and 2 with 1 and 5 sportsmen present give shortfalls 2 and 0,
            // summing to 2, so the quest is not complete. The spare 3 on the second objective
            // cannot offset the first, because each term is clamped on its own.
            isCompleted = remainingCount <= 0;

            questName = !questClaimed ? Loc.Get("laneQuestRequiredPros") : Loc.Get("laneQuestParticipated");
            buyButtonText = "CLAIM";
            // Help is offered only while some objective still falls short and the quest is
            // unclaimed; the claim button is enabled for any unclaimed quest, complete or not.
            isHelpButtonEnabled = !isCompleted && !questClaimed;
            isClaimButtonEnabled = !questClaimed;
            objectivesCount = questObjectives.Count;
            isQuestClaimed = questClaimed;
            objectives = new SportQuestObjectiveViewData[objectivesCount];
            for (var i = 0; i < objectivesCount; i++)
            {
                var objective = questObjectives[i];
                // Unlike the completion check, this count includes InQueue, so a row can read 3/3
                // while isCompleted stays false because one of those three is still queueing.
                var sportsmenCount = sportsmanManager.GetSportsmanCount(objective.sportsmanType, null,
                    PersonState.Idle, PersonState.Entering, PersonState.InQueue, PersonState.ExerciseComplete);
                var goal = objective.IterationsGoal;
                objectives[i] = new SportQuestObjectiveViewData
                {
                    icon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)objective.sportsmanType].sprite,
                    countText = string.Format("<color={0}>{1}/{2}</color>",
                        sportsmenCount < goal && !questClaimed ? "#ff8c8dFF" : "#A7E500FF",
                        !questClaimed ? sportsmenCount : goal,
                        goal)
                };
            }

            // Without rewards, rewardsCount stays 0 and rewards stays null.
            if (questRewards != null)
            {
                rewardsCount = questRewards.Length;
                rewards = new SportQuestRewardViewData[rewardsCount];
                for (var i = 0; i < rewardsCount; i++)
                {
                    rewards[i] = new SportQuestRewardViewData();
                    // Each reward type has its own icon source, and only Resource uses itemId; a
                    // type with no case throws ArgumentOutOfRangeException, so one unknown reward
                    // fails the whole view data.
                    switch (questRewards[i].rewardType)
                    {
                        case SportQuestRewardType.Coin:
                            rewards[i].icon = SingletonResource<GUICollections>.instance.GetSpriteCoins();
                            break;
                        case SportQuestRewardType.Resource:
                            rewards[i].icon = Storable.GetIcon(questRewards[i].itemId);
                            break;
                        case SportQuestRewardType.Experience:
                            rewards[i].icon = SingletonResource<GUICollections>.instance.GetSpriteExp();
                            break;
                        case SportQuestRewardType.FitPoints:
                            rewards[i].icon = SingletonResource<GUICollections>.instance.commonIcons.array[5];
                            break;
                        case SportQuestRewardType.Fitbucks:
                            rewards[i].icon = SingletonResource<GUICollections>.instance.GetSpriteBucks();
                            break;
                        case SportQuestRewardType.Platinum:
                            rewards[i].icon = Icons.Currencies.IconByType(Logic.Currencies.CurrencyType.Platinum);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    rewards[i].countTxt = questRewards[i].count.ToString();
                }
            }
        }
    }
}
