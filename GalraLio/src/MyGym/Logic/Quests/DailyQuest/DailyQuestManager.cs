/*
 * Maintains the player's daily quests: it sizes the set by player level, generates randomized
 * quest data with goals scaled by level and slot position, advances quests from gameplay events,
 * and pays rewards when a quest is claimed. The data for every quest lives in
 * persistentData.questsData, which is serialized through IPersistent and turned back into
 * DailyQuestLogic objects on load. One slot holds a meta quest of type DailyQuest whose progress
 * advances each time another quest is claimed. The presenter must be assigned before Start and
 * before any event handler runs, because most paths call presenter.UpdateContent. The daily bonus
 * subscription is made in the constructor and the rewarded-video subscription in Start; OnDestroy
 * removes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.FSM;
using GalraLio.MyGym.Core.Tutorial;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public class DailyQuestManager : BaseQuestManager<DailyQuestLogic, Data.Quests.DailyQuest.DailyQuestData>, IPersistent
    {
        /// <summary>
        /// Serialized shape of the manager. questsData is the list passed to the base class when
        /// quests are added, and questCounter is only incremented within this class, once per
        /// generated quest.
        /// </summary>
        private struct PersistentData
        {
            public List<Data.Quests.DailyQuest.DailyQuestData> questsData;
            public int questCounter;
        }

        /// <summary>
        /// Assigned from outside but only read here; a null presenter makes Start,
        /// UpdateItemsCount, ReCreateQuest and the completion handlers throw.
        /// </summary>
        public Presentation.Quests.PresentationQuestsDaily presenter
        {
            private get;
            set;
        }

        DailyQuestManager.PersistentData persistentData;

        /// <summary>
        /// Caps the number of slots and is also the denominator of the complexity fraction in
        /// AddNewQuest.
        /// </summary>
        private static int QUEST_COUNT = 6;

        /// <summary>
        /// Shuffled pool of candidate types kept between calls of RndQuestType; it is refilled only
        /// once it is empty, so a type removed from it stays out until then.
        /// </summary>
        private List<DailyQuestType> rndQuestTypes = new List<DailyQuestType>(16);

        public DailyQuestManager(Logic.Core.IGameCore gameCore)
            : base(gameCore)
        {
            // Created here so AddNewQuest can append before any load; Deserialize or OnLoaded may
            // replace it.
            persistentData.questsData = new List<Data.Quests.DailyQuest.DailyQuestData>(initialQuestsCapacity);
            StaticEvent<DailyBonusClaimed.Delegate>.Event += OnDailyBonusClaimedEvent;
        }

        public void Start()
        {
            presenter.UpdateContent();
            Advertisements.instance.onRewardedVideoWatched += OnRewardedVideoWatched;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Advertisements.instance.onRewardedVideoWatched -= OnRewardedVideoWatched;
            StaticEvent<DailyBonusClaimed.Delegate>.Event -= OnDailyBonusClaimedEvent;
        }

        /// <summary>
        /// Returns 0 below the configured start level, otherwise the level capped at QUEST_COUNT,
        /// e.g. level 4 gives 4 slots and level 12 gives 6.
        /// </summary>
        private int GetQuestsCount()
        {
            if (playerProfile.level < DataTables.instance.balanceData.Quests.DailyQuests.startLevel)
            {
                return 0;
            }

            int ret = playerProfile.level;

            return Math.Min(ret, QUEST_COUNT);
        }

        /// <summary>
        /// Only grows the set. When the target is below the current count, no quest is removed, but
        /// the presenter is still refreshed.
        /// </summary>
        public void UpdateItemsCount()
        {
            int questsCount = GetQuestsCount();
            if (_quests.Count == questsCount)
                return;

            if (questsCount > _quests.Count)
            {
                int i = questsCount - _quests.Count;
                for (int j = 0; j < i; j++)
                {
                    AddNewQuest();
                }
            }
            presenter.UpdateContent();
        }

        /// <summary>
        /// Moves the first DailyQuest-type quest to index 0 by swapping it with the quest already
        /// there. Requires at least one quest, or the index throws; if no DailyQuest-type quest
        /// exists, the order is left as it is.
        /// </summary>
        public void CheckItemsOrder()
        {
            if (_quests[0].DailyQuestType == DailyQuestType.DailyQuest)
                return;

            DailyQuestLogic tmp = _quests[0];
            for (int i = 0; i < _quests.Count; i++)
            {
                if (_quests[i].DailyQuestType == DailyQuestType.DailyQuest)
                {
                    _quests[0] = _quests[i];
                    _quests[i] = tmp;
                    return;
                }
            }
        }

        /// <summary>
        /// For the meta quest the two reward values are also granted as storage resources in
        /// OnQuestClaimed, so their sum must fit in free storage, e.g. rewards of 1 and 1 need 2
        /// free units. Other types can always be claimed.
        /// </summary>
        public bool CanClaimQuest(DailyQuestLogic quest)
        {
            if (quest.DailyQuestType == DailyQuestType.DailyQuest)
            {
                int sum = quest.Reward.coins + quest.Reward.experience;
                if (gameCore.playerProfile.storage.capacityAvailable < sum)
                {
                    return false;
                }
            }
            return true;
        }

        public void AddNewQuest()
        {
            // Complexity grows with the slot index: with two quests present the third gets 1/6 * 3
            // = 0.5. Computing 1f / QUEST_COUNT first keeps the division in floating point.
            float complexity = 1f / QUEST_COUNT * (_quests.Count + 1);
            Data.Quests.DailyQuest.DailyQuestData data = GenerateQuestData(RndQuestType(), complexity);
            DailyQuestLogic quest = new DailyQuestLogic(data);
            AddQuest(quest, data);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            // The lambda reads the live player level on each call rather than capturing today's
            // value.
            quest.getCurrentLevel = () => { return gameCore.playerProfile.level; };
            StaticEvent<DailyQuestStartEvent.Delegate, DailyQuestLogic>.Send(quest);
        }

        /// <summary>
        /// The questData argument is not used; the base call receives the persistent list instead.
        /// </summary>
        private void AddQuest(DailyQuestLogic quest, Data.Quests.DailyQuest.DailyQuestData questData)
        {
            base.AddQuest(quest, this.persistentData.questsData);
        }

        /// <summary>
        /// Level brackets: 1–9 give 2, 10–15 give 3, 16–20 give 4, 21–25 give 5, and 26 or more
        /// give 6.
        /// </summary>
        private int GetMultiplier()
        {
            int playerLevel = playerProfile.level;
            if (playerLevel < 10)
            {
                return 2;
            }

            if (playerLevel < 16)
            {
                return 3;
            }

            if (playerLevel < 21)
            {
                return 4;
            }

            if (playerLevel < 26)
            {
                return 5;
            }

            return 6;
        }

        /// <summary>
        /// Minimum player level for each type, used when building the random pool and for the
        /// VideoAd check. Values not listed fall through to 1.
        /// </summary>
        private int GetDailyQuestMinLevel(DailyQuestType quest_)
        {
            switch (quest_)
            {
                case DailyQuestType.Stats:
                    return DataTables.instance.balanceData.Quests.VisitorQuests.statsObjectiveFromLevel;
                case DailyQuestType.Exercise:
                    return 1;
                case DailyQuestType.ExerciseTier:
                    return 8;
                case DailyQuestType.ExerciseTotal:
                    return 1;
                case DailyQuestType.Equipment:
                    return 1;
                case DailyQuestType.VisitorQuest:
                    return 1;
                case DailyQuestType.DailyQuest:
                    return 1;
                case DailyQuestType.ClaimDailyReward:
                    return 1;
                case DailyQuestType.VideoAd:
                    return DataTables.instance.balanceData.Advertisement.startLevel;
            }
            return 1;
        }

        /// <summary>
        /// Goals use Mathf.Lerp from a low to a high multiple of the level multiplier by
        /// complexity, truncated to int; e.g. multiplier 3 and complexity 0.5 for Stats gives
        /// Lerp(9, 15, 0.5) = 12.
        /// </summary>
        private Data.Quests.DailyQuest.DailyQuestData GenerateQuestData(DailyQuestType type, float complexity)
        {
            int multiplier = GetMultiplier();
            Data.Quests.DailyQuest.DailyQuestData questData = new Data.Quests.DailyQuest.DailyQuestData();
            ++persistentData.questCounter;
            questData.dailyQuestType = type;
            questData.type = QuestType.Daily;
            questData.complexity = complexity;

            switch (type)
            {
                case DailyQuestType.Stats:
                    questData.iterationsGoal = (int)Mathf.Lerp((multiplier * 3), (multiplier * 5), complexity);
                    // relatedId stores the ExerciseType as an int; OnStatisticsUpdated_StatsUp
                    // compares it with the incoming type.
                    questData.relatedId = (int)gameCore.quests.exerciseEquipSelector.GetRandomExerciseType(gameCore.playerProfile.level);
                    break;
                case DailyQuestType.Exercise:
                    questData.iterationsGoal = (int)Mathf.Lerp((multiplier * 2), (multiplier * 3), complexity);
                    questData.exercise = gameCore.quests.exerciseEquipSelector.GetRandomExercise(gameCore.playerProfile.level);
                    questData.relatedId = questData.exercise.id;
                    break;
                case DailyQuestType.ExerciseTier:
                    // relatedId holds an exercise tier here, matched against exercise.tier when an
                    // exercise ends.
                    questData.relatedId = Random.Range(1, 3);

                    switch (questData.relatedId)
                    {
                        case 1:
                            questData.iterationsGoal = (int)Mathf.Lerp((multiplier * 2), (multiplier * 3), complexity);
                            break;
                        case 2:
                            questData.iterationsGoal = (int)Mathf.Lerp(multiplier, (multiplier * 3), complexity);
                            break;
                        case 3:
                            questData.iterationsGoal = (int)Mathf.Lerp(multiplier, (multiplier * 2), complexity);
                            break;
                        default:
                            Debug.LogError("IMPOSIBRU : GenerateQuestData(DailyQuestType ");
                            questData.iterationsGoal = (int)Mathf.Lerp(multiplier, (multiplier * 2), complexity);
                            break;
                    }

                    break;
                case DailyQuestType.ExerciseTotal:
                    questData.iterationsGoal = (int)Mathf.Lerp((multiplier * 3), (multiplier * 5), complexity);
                    break;
                case DailyQuestType.Equipment:
                    questData.equipment = gameCore.quests.exerciseEquipSelector.GetRandomEquipment(gameCore.playerProfile.level);
                    questData.relatedId = questData.equipment.id;
                    questData.iterationsGoal = (int)Mathf.Lerp(multiplier, (multiplier * 3), complexity);
                    break;
                case DailyQuestType.VisitorQuest:
                    questData.iterationsGoal = (int)Mathf.Lerp((multiplier * 2), (multiplier * 3), complexity);
                    break;
                case DailyQuestType.DailyQuest:
                    // The meta goal is the number of other quests to claim: 6 slots give min(5, 5)
                    // = 5 and 3 slots give 2. With a single slot the goal is 0.
                    questData.iterationsGoal = Math.Min(5, GetQuestsCount() - 1);
                    // For the meta quest these values are also used as the amounts of
                    // RewardResource and the repair resource in OnQuestClaimed.
                    questData.rewardCoins = Random.Range(1, 2);
                    questData.rewardExp = Random.Range(1, 1);
                    questData.rewardResource = RndResourceReward();
                    break;
                case DailyQuestType.ClaimDailyReward:
                    questData.iterationsGoal = 1;
                    break;
                case DailyQuestType.VideoAd:
                    questData.iterationsGoal = 1;
                    break;
                default:
                    Debug.LogError("GENERATING UNKNOWN DAILY QUEST TYPE, sorry for caps");
                    break;
            }

            // Every other type takes its rewards from the row for the player's level in the level
            // table, defaulting to -1 if a column is missing.
            if (type != DailyQuestType.DailyQuest)
            {
                DataRow levelData;
                DataRow[] playerLevels = DataTables.instance.playerLevels;

                // Uses row level-1 while the level is below the row count, otherwise the last row;
                // e.g. with 30 rows, level 12 reads row 11, and level 35 reads row 29.
                if (playerLevels.Length > playerProfile.level)
                {
                    levelData = playerLevels[playerProfile.level - 1];
                }
                else
                {
                    levelData = playerLevels[playerLevels.Length - 1];
                }

                questData.rewardCoins = levelData.GetInt("dailyquest_coins", -1);
                questData.rewardExp = levelData.GetInt("dailyquest_exp", -1);
            }

            return questData;
        }

        /// <summary>
        /// Picks at random among resources that are enabled and flagged as daily quest rewards. At
        /// least one must qualify, or indexing the empty array throws.
        /// </summary>
        private ResourceType RndResourceReward()
        {
            ResourceType[] dailyQuestResources = DataTables.instance.balanceData.Storage.Resources
                    .Where(x => !x.Value.disabled && x.Value.availableAsDailyQuestReward)
                    .Select(x => x.Key)
                    .ToArray();


            return dailyQuestResources[Random.Range(0, dailyQuestResources.Length)];
        }

        /// <summary>
        /// Schedules a deferred save, unlike the same-frame saves used after quest changes.
        /// </summary>
        public void SaveLazily()
        {
            ScheduleSave(ScheduledSaveType.SaveSoon);
        }
        #region EVENTS

        private bool isQuestTypeExist(DailyQuestType type_)
        {
            foreach (DailyQuestLogic quest in _quests)
            {
                if (quest.DailyQuestType == type_)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Priority order: the meta quest if absent, then ClaimDailyReward if absent and the bonus
        /// is available, then VideoAd if absent and the level allows it, otherwise a type from the
        /// shuffled pool.
        /// </summary>
        private DailyQuestType RndQuestType()
        {
            if (!isQuestTypeExist(DailyQuestType.DailyQuest))
                return DailyQuestType.DailyQuest;

            if (!isQuestTypeExist(DailyQuestType.ClaimDailyReward) && gameCore.quests.dailyBonusNew.IsAvailable())
                return DailyQuestType.ClaimDailyReward;

            if (!isQuestTypeExist(DailyQuestType.VideoAd) && GetDailyQuestMinLevel(DailyQuestType.VideoAd) <= gameCore.playerProfile.level)
                return DailyQuestType.VideoAd;

            if (rndQuestTypes.Count == 0)
            {
                // Casting the loop index assumes enum values run consecutively from 0. The last
                // two values by position are left out, as is any type above the player's level.
                for (int i = 0; i < System.Enum.GetNames(typeof(DailyQuestType)).Length - 2; i++)
                {
                    if (GetDailyQuestMinLevel((DailyQuestType)i) <= gameCore.playerProfile.level)
                        rndQuestTypes.Add((DailyQuestType)i);
                }
                // Sorting by fresh Guids shuffles the list into a random order.
                rndQuestTypes = rndQuestTypes.OrderBy(a => Guid.NewGuid()).ToList();
            }

            foreach (DailyQuestLogic quest in _quests)
            {
                // Types already in use are dropped from the pool, so the pick avoids duplicates
                // while the pool lasts.
                rndQuestTypes.Remove(quest.DailyQuestType);
            }

            if (rndQuestTypes.Count > 0)
            {
                return rndQuestTypes[Random.Range(0, rndQuestTypes.Count)];
            }
            else
            {
                // Once the pool is exhausted, Exercise is returned even if such a quest already
                // exists.
                return DailyQuestType.Exercise;
            }
        }

        /// <summary>
        /// Each visitor quest completion advances every VisitorQuest-type quest by one step.
        /// </summary>
        public void OnStatisticsUpdated_QuestCompleted(QuestType questType)
        {
            if (questType != QuestType.Visitor)
                return;

            foreach (DailyQuestLogic quest in _quests)
            {
                if (quest.DailyQuestType != DailyQuestType.VisitorQuest)
                    continue;
                quest.CompleteStep();
            }
        }

        /// <summary>
        /// Advances matching Stats quests by the gained amount, not by one step.
        /// </summary>
        public void OnStatisticsUpdated_StatsUp(ExerciseType type, int value)
        {
            foreach (DailyQuestLogic quest in _quests)
            {
                if (quest.DailyQuestType != DailyQuestType.Stats)
                    continue;
                if (quest.RelatedId != (int)type)
                    continue;
                quest.CompleteSteps(value);
            }
        }

        /// <summary>
        /// One finished exercise can advance several quests at once, one step each, for every quest
        /// whose type and relatedId match.
        /// </summary>
        public void OnStatisticsUpdated_EndExercise(Equipment equipment, Exercise exercise)
        {
            foreach (DailyQuestLogic quest in _quests)
            {
                if ((quest.DailyQuestType == DailyQuestType.ExerciseTotal))
                {
                    quest.CompleteStep();
                }

                if (quest.DailyQuestType == DailyQuestType.Exercise && quest.RelatedId == exercise.id)
                {
                    quest.CompleteStep();
                }

                if (quest.DailyQuestType == DailyQuestType.ExerciseTier && quest.RelatedId == exercise.tier)
                {
                    quest.CompleteStep();
                }

                if (quest.DailyQuestType == DailyQuestType.Equipment && equipment.estateType.id == quest.RelatedId)
                {
                    quest.CompleteStep();
                }
            }
        }

        /// <summary>
        /// Replaces the quest's data in place so its slot and complexity carry over. The meta slot
        /// stays a meta quest; other slots get a new type, and since the old quest is still in
        /// _quests, its own type is excluded while the pool lasts.
        /// </summary>
        public void ReCreateQuest(DailyQuestLogic quest)
        {
            Data.Quests.DailyQuest.DailyQuestData questData;

            if (quest.DailyQuestType == DailyQuestType.DailyQuest)
            {
                questData = GenerateQuestData(DailyQuestType.DailyQuest, quest.Complexity);
            }
            else
            {
                questData = GenerateQuestData(RndQuestType(), quest.Complexity);
            }

            quest.SetNewData(questData, persistentData.questsData);
            // Re-attaches the claim handler so claiming the refreshed quest still reaches
            // OnQuestClaimed.
            quest.OnQuestClaimed_Callback = OnQuestClaimed;
            presenter.UpdateContent();
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        protected override void OnQuestCompleted(BaseQuestLogic<Data.Quests.DailyQuest.DailyQuestData> quest)
        {
            Debug.Log(">>> DailyQuestsManager.OnQuestCompleted");

            presenter.UpdateContent();
            base.OnQuestCompleted(quest);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

        }

        /// <summary>
        /// An expired quest is regenerated in place, so the slot count never drops because of
        /// timeouts.
        /// </summary>
        protected override void OnTimeRunOut(BaseQuestLogic<Data.Quests.DailyQuest.DailyQuestData> quest)
        {
            DailyQuestLogic dq = quest as DailyQuestLogic;
            if (dq != null)
            {
                ReCreateQuest(dq);
            }
            else
            {
                Debug.LogError("DailyQuestManager OnTimeRunOut : wrong quest type");
            }
            presenter.UpdateContent();
            base.OnTimeRunOut(quest);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        /// <summary>
        /// Coins and experience are paid for every type. The meta quest additionally grants two
        /// resources and then returns early, so it does not advance itself and sends no analytics
        /// event.
        /// </summary>
        protected override void OnQuestClaimed(BaseQuestLogic<Data.Quests.DailyQuest.DailyQuestData> quest)
        {
            DailyQuestLogic dq = quest as DailyQuestLogic;
            if (dq != null)
            {
                if (quest.Reward.coins > 0)
                {
                    playerProfile.AddCoins(quest.Reward.coins, new MoneyInfo("DailyQuest", "DailyQuest"), true, false);
                }

                if (quest.Reward.experience > 0)
                {
                    playerProfile.AddExperience(quest.Reward.experience, true);
                }

                if (dq.DailyQuestType == DailyQuestType.DailyQuest)
                {
                    playerProfile.AddResource(dq.RewardResource, dq.Reward.coins, new MoneyInfo("DailyQuest", dq.RewardResource.ToString()), true);
                    playerProfile.AddResource(dq.GetRepairResource(), dq.Reward.experience, new MoneyInfo("DailyQuest", dq.GetRepairResource().ToString()), true);
                }

                if (dq.DailyQuestType == DailyQuestType.DailyQuest)
                {
                    base.OnQuestClaimed(quest);
                    ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    return;
                }

                // This is how the meta quest counts progress: each claim of any other quest moves
                // it one step.
                foreach (var quest_ in quests)
                {
                    if (quest_.DailyQuestType != DailyQuestType.DailyQuest)
                        continue;

                    quest_.CompleteStep();
                }

                presenter.UpdateContent();

                PersistentCore.instance.Analytics.GameEvent(
                    "DailyQuestComplete",
                new GameEventParam("Level", gameCore.playerProfile.level),
                new GameEventParam("Quest Type", dq.DailyQuestType.ToString()),
                new GameEventParam("Reward XP amount", quest.Reward.experience),
                new GameEventParam("Reward Coins amount", quest.Reward.coins)
                );
                Sound.instance.Claim(1.0f);
            }
            else
            {
                // A quest of another class is only logged; the base handler and save below still
                // run.
                Debug.LogError("DailyQuestManager::onQuestCompleted ACHTUNG");
            }
            base.OnQuestClaimed(quest);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        /// <summary>
        /// Any daily bonus claim advances every ClaimDailyReward-type quest.
        /// </summary>
        private void OnDailyBonusClaimedEvent()
        {
            foreach (DailyQuestLogic quest in _quests)
            {
                if (quest.DailyQuestType != DailyQuestType.ClaimDailyReward)
                    continue;

                quest.CompleteStep();
            }
        }

        // Advertising
        private void OnRewardedVideoWatched()
        {
            // Subscribed only in Start, so videos watched before Start are not counted.
            foreach (DailyQuestLogic quest in _quests)
            {
                if (quest.DailyQuestType != DailyQuestType.VideoAd)
                    continue;

                quest.CompleteStep();
            }
        }
        #endregion

        #region DAILY_BONUS

        public bool IsAvailableDailyBonus()
        {
            return gameCore.quests.dailyBonusNew.IsAvailable();
        }
        #endregion

        #region PERSISTENT_LOGIC
        /// <summary>
        /// Loaded with high priority among persistent objects.
        /// </summary>
        public Priority LoadPriority
        {
            get { return Priority.High; }
        }

        void IPersistent.InitDefaultData()
        {
        }

        /// <summary>
        /// Rebuilds a logic object for each stored entry. It passes null instead of questsData,
        /// whereas AddNewQuest passes the list, because these entries are already in it. Returns
        /// false, leaving state unchanged, for any other type.
        /// </summary>
        bool IPersistent.Deserialize(object obj)
        {
            if (obj is DailyQuestManager.PersistentData)
            {
                persistentData = (DailyQuestManager.PersistentData)obj;
                if (persistentData.questsData != null)
                {
                    foreach (Data.Quests.DailyQuest.DailyQuestData data in persistentData.questsData)
                    {
                        DailyQuestLogic quest = new DailyQuestLogic(data);
                        quest.getCurrentLevel = () => { return gameCore.playerProfile.level; };
                        base.AddQuest(quest, null);
                    }
                }
                else
                {
                    // A missing list is replaced so that later AddNewQuest calls have a list to
                    // append to.
                    persistentData.questsData = new List<Data.Quests.DailyQuest.DailyQuestData>(initialQuestsCapacity);
                }

                return true;
            }

            return false;
        }

        object IPersistent.Serialize()
        {
            // The struct is returned by value, but its questsData field still refers to the same
            // list the manager keeps using.
            return persistentData;
        }

        string IPersistent.propertyName
        {
            get { return "DailyQuests"; }
        }

        Type IPersistent.propertyType
        {
            get { return typeof(DailyQuestManager.PersistentData); }
        }

        void IPersistent.OnPreLoad()
        {
        }

        /// <summary>
        /// On a failed load all quests are dropped and the slots are regenerated from the current
        /// level.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (success)
            {
            }
            else
            {
                persistentData.questsData = new List<Data.Quests.DailyQuest.DailyQuestData>(initialQuestsCapacity);
                _quests.Clear();
                UpdateItemsCount();
            }
        }

        /// <summary>
        /// Passes elapsed offline time to each quest, e.g. for its timer, before the view is
        /// refreshed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (DailyQuestLogic quest in _quests)
            {
                quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }

            presenter.UpdateContent();
        }

        /// <summary>
        /// With no saved data, the slots are filled from the current level.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            UpdateItemsCount();
        }

        #endregion

        #region DYNAMIC_PRISING

        /// <summary>
        /// Uses the same threshold below which GetQuestsCount returns 0.
        /// </summary>
        public bool IsAvailableByLevel()
        {
            return playerProfile.level >= DataTables.instance.balanceData.Quests.DailyQuests.startLevel;
        }

        /// <summary>
        /// The bucks price comes from the quest's remaining timer seconds. Only the spend result is
        /// returned; completing the quest is left to the caller.
        /// </summary>
        public bool SkipQuest(DailyQuestLogic quest)
        {
            var cost = new Cost(Cost.CostType.BucksOnly, DynamicPrice.GetSkipCost((int)quest.Timer.secondsToFinish), 0);
            return playerProfile.SpendMoney(cost, new MoneyInfo("Skip", "DailyQuest"), false);
        }
        #endregion

        /// <summary>
        /// The object casts force a reference comparison of the equipment. When nothing matches,
        /// the default pair's Value is returned.
        /// </summary>
        public Exercise GetFirstExercise(EstateType equipment)
        {
            return DataTables.instance.exercises
                .FirstOrDefault(p => (object)p.Value.equipment == (object)equipment).Value;
        }

        /// <summary>
        /// Badge count: new quests other than the meta quest, plus one if the meta quest is
        /// completed.
        /// </summary>
        public override int NewQuests()
        {
            var count = _quests.Count(quest => quest.IsNew && quest.DailyQuestType != DailyQuestType.DailyQuest);
            var dailyQuest = _quests.FirstOrDefault(q => q.DailyQuestType == DailyQuestType.DailyQuest);
            var dailyQuestCompletedCount = dailyQuest?.Completed == true ? 1 : 0;

            return count + dailyQuestCompletedCount;
        }

        /// <summary>
        /// Forwards the storage fill ratio text from the player profile.
        /// </summary>
        public string GetStorageCapacityRatioStr()
        {
            return this.playerProfile.storage.capacityRatioStr;
        }
        /// <summary>
        /// Forwards the numeric storage fill ratio used next to CanClaimQuest's capacity check.
        /// </summary>
        public float GetStorageCapacityRatio()
        {
            return this.playerProfile.storage.capacityRatio;
        }
    }
}
