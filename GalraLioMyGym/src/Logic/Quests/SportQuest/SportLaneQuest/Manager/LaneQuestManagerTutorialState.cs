/*
 * Runs the lane's tutorial step. On Start it ignores the incoming save model and builds a fresh
 * one holding a single quest with one objective, one iteration of Sportsman_1, with
 * tutorial-specific rewards, then loads it into quest logic. Claiming any quest while this state
 * is active raises onStateCompleted, which the manager turns into a switch to the cooldown state.
 * Start subscribes to QuestClaimed and Release unsubscribes, so the subscription lives only while
 * the tutorial is active.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Timer;
using static GalraLio.MyGym.Data.BalanceData.StorageBalance;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    /// <summary>
    /// Tutorial state for the lane, has no real quest logic, give reward and wait next
    /// </summary>
    public class LaneQuestManagerTutorialState : LaneQuestManagerState
    {
        private const string TutorialQuestTypeId = "LaneQuestTutorialEvent";

        public override string DebugStateName
        {
            get { return "Tutorial"; }
        }

        public override void Start(LaneQuestSaveModel oldData)
        {
            //initiate persistent data
            persistentData = new LaneQuestSaveModel();
            // 999999 seconds keeps the timer positive, so the base load keeps it and
            // FastForwardTimer completes the tutorial only after that much time has been pushed.
            persistentData.questStateTimer = new TimerFloat(999999);

            //generate quest
            List<SportObjectiveData> objectives = new List<SportObjectiveData>
            {
                new SportObjectiveData()
                {
                    sportsmanType = SportsmanType.Sportsman_1,
                    iterationsGoal = 1
                }
            };

            persistentData.questDatas = new SportLaneQuestData[]
            {
                GenerateQuestDataFromObjectives(objectives)
            };

            // The generator leaves the id empty, so the tutorial id is set here.
            persistentData.questDatas[0].questTypeId = TutorialQuestTypeId;

            //rewards tweek to multiply on objectives count
            int questIterationsCount = persistentData.questDatas[0].rewards.Length;

            // Experience and fit point counts are multiplied by the total iterationsGoal; with the
            // single goal of 1 they stay the same, and since this state's generator adds no
            // FitPoints reward, only experience matches.
            for (int i = 0; i < questIterationsCount; i++)
            {
                if (persistentData.questDatas[0].rewards[i].rewardType == SportQuestRewardType.Experience
                    || persistentData.questDatas[0].rewards[i].rewardType == SportQuestRewardType.FitPoints)
                {
                    persistentData.questDatas[0].rewards[i].count *= objectives.Sum(o => o.iterationsGoal);
                }
            }

            //objectives - no need to parralel objectives
            persistentData.objectiveDatas = new SportObjectiveData[][]{ objectives.ToArray() };

            //select quest state
            persistentData.questState = LaneQuestState.Tutorial;

            // Loading comes last, once every save field is set, because the base builds quests
            // from questDatas and objectiveDatas and reads questState and the timer.
            LoadQuestFromPersistent();

            // Paired with the removal in Release; the manager releases the active state before
            // starting any state, so restarting the tutorial does not stack listeners.
            QuestClaimed.AddListener(OnQuestClaim);

            base.Start(oldData);
        }

        /// <summary>
        /// Any claimed quest completes the tutorial; the claimed quest itself is not inspected.
        /// </summary>
        private void OnQuestClaim(BaseQuestLogic<SingleSportLaneQuest, SportLaneQuestData> quest)
        {
            onStateCompleted.Invoke();
        }

        /// <summary>
        /// The base first turns null ids into empty strings, and this override then replaces empty
        /// ids with the tutorial id, so saved tutorial quests with no type end up with it.
        /// </summary>
        protected override void LoadQuestFromPersistent()
        {
            base.LoadQuestFromPersistent();

            if (persistentData != null && persistentData.questDatas.Length > 0)
            {
                for (int iter = 0; iter < persistentData.questDatas.Length; iter++)
                {
                    var data = persistentData.questDatas[iter];
                    if (data.questTypeId == null || data.questTypeId == string.Empty)
                    {
                        data.questTypeId = TutorialQuestTypeId;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the base, this gives no fit points or platinum, experience is coins / 8 in
        /// integer division, and it adds a fixed 5 Fitbucks. Example: one iteration of a type worth
        /// 40 coins gives 40 coins and 5 experience.
        /// </summary>
        protected override SportLaneQuestData GenerateQuestDataFromObjectives(List<SportObjectiveData> objectives)
        {
            List<SportQuestReward> rewards = new List<SportQuestReward>();

            //Get available quest reward resources from balance data
            var availableIds = DataTables.instance.balanceData.Storage.Resources
                .Where(x => x.Value.availableAsSportLaneQuestReward)
                .Select(x => x.Key)
                .ToArray();

            //coin calculation
            int reward_coin_base = DataTables.instance.sportsmen
                .Where(p => objectives.Any(o => o.sportsmanType == p.Key))
                .Select(p => new
                {
                    type = p.Key,
                    cost = p.Value.coins,
                    goalCount = objectives.Sum(o => (o.sportsmanType == p.Key) ? o.iterationsGoal : 0)
                })
                .Sum(p => p.goalCount * p.cost);

            int reward_coins = reward_coin_base;

            //exp
            int reward_XP = reward_coin_base / 8;

            //resource
            StorableType resourceType = availableIds[Random.Range(0, availableIds.Length)];

            rewards.Add(new SportQuestReward() { count = reward_coins, rewardType = SportQuestRewardType.Coin });
            rewards.Add(new SportQuestReward() { count = reward_XP, rewardType = SportQuestRewardType.Experience });
            rewards.Add(new SportQuestReward() { count = 1, rewardType = SportQuestRewardType.Resource, itemId = resourceType });
            rewards.Add(new SportQuestReward() { count = 5, rewardType = SportQuestRewardType.Fitbucks });

            rewards.Sort();

            return new SportLaneQuestData()
            {
                questTypeId = string.Empty,
                rewards = rewards.ToArray()
            };
        }

        /// <summary>
        /// Does not call base.Release; it only removes the claim listener added in Start.
        /// </summary>
        public override void Release()
        {
            QuestClaimed.RemoveListener(OnQuestClaim);
        }
    }
}
