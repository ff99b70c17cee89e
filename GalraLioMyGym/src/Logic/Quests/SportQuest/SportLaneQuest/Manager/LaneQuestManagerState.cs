/*
 * Provides the shared base for the lane quest manager's states. Each state owns a
 * LaneQuestSaveModel and turns it into a LaneQuestLogic built from SingleSportLaneQuest objects.
 * It reports through onStateCompleted when its timer runs out, and through onQuestLogicUpdated
 * when its logic is replaced or a quest is claimed. Subclasses override Start and Release to build
 * their save model and manage subscriptions, then call LoadQuestFromPersistent. Reward generation
 * derives coin, fit point, experience, resource and platinum rewards from objective goals and
 * balance tables. Coroutines run on a hidden GameObject because the state classes are not
 * MonoBehaviours.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.Logic.Storables;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    public abstract class LaneQuestManagerState
    {
        [Inject]
        public SportLaneQuestLogic SportLaneQuestLogic { get; set; }
        [Inject]
        public QuestClaimed<SingleSportLaneQuest, SportLaneQuestData> QuestClaimed { get; set; }
        [Inject]
        public IInjectionBinder Binder { get; set; }

        private LaneQuestLogic laneQuestLogic;

        public UnityEvent onStateCompleted { get; private set; }
        public UnityEvent onQuestLogicUpdated { get; private set; }

        public LaneQuestLogic LaneQuestLogic
        {
            get { return laneQuestLogic; }
            // Every assignment raises onQuestLogicUpdated, which the manager forwards to its own
            // onQuestsUpdated.
            protected set
            {
                laneQuestLogic = value;
                onQuestLogicUpdated.Invoke();
            }
        }

        /// <summary>
        /// Null unless a subclass supplies one.
        /// </summary>
        public virtual ISkippable Skippable => null;

        public LaneQuestSaveModel persistentData { get; protected set; }

        private MonoBehaviour coroutinerInstance;

        protected static readonly string[] QuestTypeIds = new string[]
        {
            "LaneQuestLocalEvent",
            "LaneQuestCityEvent",
            "LaneQuestCountryEvent",
            "LaneQuestContinentalEvent",
            "LaneQuestWorldEvent"
        };

        public abstract string DebugStateName { get; }

        protected LaneQuestManagerState()
        {
            onStateCompleted = new UnityEvent();
            onQuestLogicUpdated = new UnityEvent();
        }

        public virtual void Start(LaneQuestSaveModel oldData)
        {
        }

        public virtual void Release()
        {
        }

        /// <summary>
        /// Created on first use as a new GameObject carrying an empty MonoBehaviour to host
        /// coroutines; the field belongs to the instance, so each state that runs coroutines
        /// creates its own object.
        /// </summary>
        private MonoBehaviour coroutiner
        {
            get
            {
                lock (this)
                {
                    if (coroutinerInstance == null)
                    {
                        GameObject go = new GameObject("~LaneQuestsCoroutiner");
                        coroutinerInstance = go.AddComponent<CoroutinerDummyBehaviour>();
                    }

                    return coroutinerInstance;
                }
            }
        }

        #region Generators

        /// <summary>
        /// Coins are summed over sportsman types as the type's coins value times the summed
        /// iterationsGoal of matching objectives. Example: one objective with goal 3 of a type
        /// worth 20 coins gives 60 coins, fit points Max((int)(61*0.01),1)=1, experience
        /// (int)(60/3.2)=18, platinum CeilToInt(3/4f)=1, plus one random resource.
        /// </summary>
        protected virtual SportLaneQuestData GenerateQuestDataFromObjectives(List<SportObjectiveData> objectives)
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
                .Select((p) => new
                {
                    type = p.Key,
                    cost = p.Value.coins,
                    goalCount = objectives.Sum(o => (o.sportsmanType == p.Key) ? o.iterationsGoal : 0)
                })
                .Sum(p => p.goalCount * p.cost);

            int reward_coins = reward_coin_base;

            //FP - 1% of coin reward
            int reward_FP = Mathf.Max((int)((reward_coins + 1) * 0.01f), 1);

            //exp
            int reward_XP = (int)(reward_coin_base / 3.2);

            //resource
            StorableType resourceType = availableIds[Random.Range(0, availableIds.Length)];

            //platinum
            int questObjectiveTotalIterations = objectives.Sum(o => o.iterationsGoal);
            int reward_platinum = Mathf.CeilToInt(questObjectiveTotalIterations / 4f);

            rewards.Add(new SportQuestReward() { count = reward_coins, rewardType = SportQuestRewardType.Coin });
            rewards.Add(new SportQuestReward() { count = reward_FP, rewardType = SportQuestRewardType.FitPoints });
            rewards.Add(new SportQuestReward() { count = reward_XP, rewardType = SportQuestRewardType.Experience });
            rewards.Add(new SportQuestReward() { count = 1, rewardType = SportQuestRewardType.Resource, itemId = resourceType });
            rewards.Add(new SportQuestReward() { count = reward_platinum, rewardType = SportQuestRewardType.Platinum });

            // The sort uses SportQuestReward's own comparison, so the stored order follows it
            // rather than the order of the Add calls.
            rewards.Sort();

            // The type id is left empty for the caller to set.
            return new SportLaneQuestData()
            {
                questTypeId = string.Empty,
                rewards = rewards.ToArray()
            };
        }

        #endregion

        /// <summary>
        /// The save model holds parallel arrays: objectiveDatas[i] supplies the objectives of
        /// questDatas[i], so it must be at least as long as questDatas.
        /// </summary>
        protected virtual void LoadQuestFromPersistent()
        {
            if (persistentData == null)
            {
                Debug.LogError("Persistent data not ready for load, we can't load lane quest!");
                return;
            }

            // Null type ids become empty strings, so later code such as the tutorial override
            // deals with one form.
            for (int i = 0; i < persistentData.questDatas.Length; i++)
            {
                if (persistentData.questDatas[i].questTypeId == null)
                    persistentData.questDatas[i].questTypeId = string.Empty;
            }

            LaneQuestLogic laneQuestLogic = new LaneQuestLogic()
            {
                CurrentStateTimer = persistentData.questStateTimer.SecondsToFinish > 0 ? persistentData.questStateTimer : null,
                State = persistentData.questState,
                IsLastProgressAccumulationFailed = persistentData.isLastProgressAccumulationFailed
            };

            for (int i = 0; i < persistentData.questDatas.Length; i++)
            {
                SingleSportLaneQuest singleSportLaneQuest = new SingleSportLaneQuest(persistentData.questDatas[i]);

                for (int j = 0; j < persistentData.objectiveDatas[i].Length; j++)
                {
                    // Each objective reads its progress through
                    // SportLaneQuestLogic.GetIterationsDone rather than holding its own count.
                    singleSportLaneQuest.AddObjective(new SportObjectiveLogic<SportObjectiveData>(persistentData.objectiveDatas[i][j], SportLaneQuestLogic.GetIterationsDone));
                }

                Binder.injector.Inject(singleSportLaneQuest, false);

                laneQuestLogic.AddQuest(singleSportLaneQuest);
            }

            // The setter runs only after every quest is added, so the update event fires once,
            // with the complete logic.
            LaneQuestLogic = laneQuestLogic;
        }

        /// <summary>
        /// Does nothing without a save model or timer; otherwise every call that leaves
        /// SecondsToFinish at or below zero raises onStateCompleted, including repeat calls after
        /// expiry.
        /// </summary>
        public virtual void FastForwardTimer(float totalSeconds)
        {
            if (persistentData?.questStateTimer == null)
                return;

            persistentData.questStateTimer.FastForward(totalSeconds);

            if (persistentData.questStateTimer.SecondsToFinish <= 0)
                onStateCompleted.Invoke();
        }

        protected void StartCoroutine(IEnumerator coroutine)
        {
            coroutiner.StartCoroutine(coroutine);
        }

        protected void StopAllCoroutines()
        {
            coroutiner.StopAllCoroutines();
        }

        /// <summary>
        /// The manager calls this once per state; the subscription lasts for the state's lifetime
        /// regardless of Start and Release, so claims raise updates even while the state is
        /// inactive.
        /// </summary>
        public void Prepare()
        {
            QuestClaimed.AddListener(quest =>
            {
                onQuestLogicUpdated.Invoke();
            });
        }

        private class CoroutinerDummyBehaviour : MonoBehaviour
        {

        }
    }
}
