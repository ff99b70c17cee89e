/*
 * Manages juice-bar quests, each tied to a juicer by juicerId. Selecting a juicer makes its quest
 * current, and TryCompleteSelectedQuest then checks resources, has the juicer drink and spends the
 * order, or hands off to the presenter to buy what is missing. Quest data and objective data are
 * persisted in two flat lists, with objectives matched back to quests by juicerId on load. Each
 * new or removed quest schedules a save in the same frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.Quests.Juicer;
using Logic.Achievements;
using Logic.Core;
using Logic.JuiceBar.Facade;
using Logic.Persons;
using Logic.Persons.Events;
using Logic.Quests.Base;
using Logic.Serialization;
using Presentation.Quests;
using UnityEngine;
using Core.Analytics;
using Core.EventSystem;

namespace Logic.Quests.Juicer
{
    public class JuiceQuestManager : BaseQuestManager<JuiceQuestLogic, JuiceQuestData>, IPersistent
    {
        protected static readonly int initialQuestsCapacity = 8;
        /// <summary>
        /// Three objective slots per quest: 8 × 3 = 24 initial capacity.
        /// </summary>
        private static readonly int initialQuestsObjectivesCapacity = JuiceQuestManager.initialQuestsCapacity * 3;
        
        /// <summary>
        /// Must be set before selection events arrive; OnSetSelectionEvent and
        /// TryCompleteSelectedQuest call it without a null check.
        /// </summary>
        public PresentationQuestsJuicer presenter { private get; set; }
        
        private LogicJuiceBar juiceBar;
        
        /// <summary>
        /// Quest of the most recently selected juicer; null if none has been selected or that
        /// juicer has no quest.
        /// </summary>
        private JuiceQuestLogic lastSelectedQuest;
        
        public event Action onQuestClaimed;
        
        #region IPersistentData

        private struct PersistentData
        {
            /// <summary>
            /// Data of every live quest, and the source from which Deserialize rebuilds the logic
            /// objects.
            /// </summary>
            public List<JuiceQuestData> questsData;

            /// <summary>
            /// Flat list across all quests; each entry's juicerId is its only link back to a quest,
            /// so quests sharing a juicerId would share objectives.
            /// </summary>
            public List<JuiceQuestObjectiveDataWrapper> questsObjectiveData;

            public struct JuiceQuestObjectiveDataWrapper
            {
                public int juicerId;
                public JuiceQuestObjectiveData data;

                public JuiceQuestObjectiveDataWrapper(int juicerId, JuiceQuestObjectiveData data)
                {
                    this.juicerId = juicerId;
                    this.data = data;
                }
            }
        }

        private PersistentData persistentData;
        #endregion IPersistentData

        #region IPersistent impl

        string IPersistent.propertyName
        {
            get { return "JuiceQuests"; }
        }

        Type IPersistent.propertyType
        {
            // Deserialize expects obj to be a boxed value of this type.
            get { return typeof(PersistentData); }
        }
        #endregion IPersistent impl

        public JuiceQuestManager(IGameCore gameCore)
            : base(gameCore)
        {
            juiceBar = gameCore.juiceBar;

            persistentData.questsData = new List<JuiceQuestData>(initialQuestsCapacity);
            persistentData.questsObjectiveData = new List<PersistentData.JuiceQuestObjectiveDataWrapper>(initialQuestsObjectivesCapacity);

            // A static event keeps a reference to this manager until OnDestroy unsubscribes.
            StaticEvent<SetSelectionEvent.Delegate, Person, bool>.Event += OnSetSelectionEvent;
        }

        public void OnDestroy()
        {
            StaticEvent<SetSelectionEvent.Delegate, Person, bool>.Event -= OnSetSelectionEvent;
        }

        #region Logic

        /// <summary>
        /// Only juicer selections matter; the selected flag is not read, and a null result from
        /// GetQuest is passed to the presenter as is.
        /// </summary>
        private void OnSetSelectionEvent(Person person, bool selected)
        {
            if (person is PersonJuicer) {
                lastSelectedQuest = GetQuest(person.id);
                presenter.UpdateOrder(lastSelectedQuest);
            }
        }

        /// <summary>
        /// True as soon as any quest has an objective for this juice; false when there are no
        /// quests.
        /// </summary>
        public bool IsJuiceNeeded(PlayerProfile.ResourceType juiceId)
        {
            foreach (JuiceQuestLogic quest in quests)
            {
                if (quest.HasJuiceInObjective(juiceId)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the juicer accepts the drink; every other path logs, or opens the
        /// presenter's shortage purchase when resources fall short, and returns false.
        /// </summary>
        public bool TryCompleteSelectedQuest()
        {
            if (lastSelectedQuest != null)
            {
                if (lastSelectedQuest.completed) {
                    UnityEngine.Debug.LogError("TryCompleteSelectedQuest : quest already completed");
                    return false;
                }
                
                bool isTutorialRunning = gameCore.quests.tutorial.isRunning;
                
                var order = lastSelectedQuest.order;
                
                // During the tutorial the order is neither checked nor later spent, so the drink
                // can go ahead without resources.
                if (playerProfile.CanSpend(order, false) || isTutorialRunning) {
                    PersonJuicer juicer = gameCore.personManager.GetPerson(lastSelectedQuest.juicerId) as PersonJuicer;
                    if (juicer != null)
                    {
                        int exerciseId = lastSelectedQuest.exerciseId;
                        Data.Exercise exerciseData;
                        if (Data.DataTables.instance.exercises.TryGetValue(exerciseId, out exerciseData))
                        {
                            if (juicer.Drink(exerciseData, lastSelectedQuest.drinkSeconds)) {
                                // Money is spent only after Drink succeeds, so a refused drink
                                // costs nothing; objectives are completed last.
                                if (!isTutorialRunning) playerProfile.SpendMoney(order, new Analytics.MoneyInfo("", ""), false);
                                lastSelectedQuest.CompleteAllObjectives();
                                return true;
                            }
                            Debug.LogWarning("JuiceQuestManager : juicer can't drink");    
                        } else
                        {
                            Debug.LogErrorFormat("JuiceQuestManager : Cannot find drinking exercise with id: {0}", exerciseId);
                        }
                    } else UnityEngine.Debug.LogError("TryCompleteSelectedQuest wrong juicer ID");
                    
                } else
                {
                    // The order can't be paid, so the presenter is asked to offer buying the
                    // missing juices.
                    presenter.BuyShortageOfJuices(lastSelectedQuest);
                }
            } else
            {
                UnityEngine.Debug.LogError("TryCompleteSelectedQuest lastSelectedQuest == null");
            }
            
            return false;
        }

        #endregion Logic

        /// <summary>
        /// Grants the reward's XP and coins, sends the CompleteJuiceQuest static event, logs an
        /// analytics event with level and reward, then raises onQuestClaimed for outside listeners.
        /// </summary>
        protected override void OnQuestClaimed(BaseQuestLogic<JuiceQuestData> quest)
        {
            QuestReward reward = quest.reward;
            playerProfile.AddExperience(reward.experience, true);
            playerProfile.AddCoins(reward.coins, new Analytics.MoneyInfo("JuicerQuest", "Complete"), true, false);

            StaticEvent<CompleteJuiceQuest.Delegate>.Send();

            global::Core.PersistentCore.instance.analytics.GameEvent("Juicer Quest", new GameEventParam[] {
                new GameEventParam("Level", gameCore.playerProfile.level),
                new GameEventParam("Reward Coins amount", reward.coins),
                new GameEventParam("Reward XP amount", reward.experience) });

            if (onQuestClaimed != null) onQuestClaimed();
        }

        public JuiceQuestLogic NewQuest(JuiceQuestData juiceQuestData)
        {
            // Level tiers cap how many juices a quest asks for: up to 10 gives 1, 11–15 gives 2,
            // 16–20 gives 3, above that 4.
            int juicesAmountByLevel = 0;
            if (playerProfile.level <= 10)
                juicesAmountByLevel = 1;
            else if (playerProfile.level <= 15)
                juicesAmountByLevel = 2;
            else if (playerProfile.level <= 20)
                juicesAmountByLevel = 3;
            else
                juicesAmountByLevel = 4;
            // Unity's integer Random.Range excludes the max, so at level 12 the cap is 2 and the
            // count drawn is 1 or 2.
            List<PlayerProfile.ResourceType> rndJuices = juiceBar.GetRandomJuices(UnityEngine.Random.Range(1, juicesAmountByLevel+1));
            JuiceQuestLogic quest = new JuiceQuestLogic(juiceQuestData, gameCore);
            foreach (var juice in rndJuices)
            {
                JuiceQuestObjectiveData objectiveData = new JuiceQuestObjectiveData();
                // Integer Random.Range(1, 2) can only yield 1, so each objective asks for one
                // unit.
                objectiveData.amount = UnityEngine.Random.Range(1, 2);
                objectiveData.juiceId = juice;
                quest.AddObjective(objectiveData);
                // Each objective is also stored under the quest's juicerId so it is saved and
                // matched back to the quest on load.
                persistentData.questsObjectiveData.Add(new PersistentData.JuiceQuestObjectiveDataWrapper(juiceQuestData.juicerId, objectiveData));
            }
            AddQuest(quest, persistentData.questsData);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return quest;
        }

        /// <summary>
        /// Drops the quest's data and every stored objective with its juicerId, then saves.
        /// </summary>
        public void RemoveQuest(JuiceQuestLogic quest)
        {
            int juicerId = quest.juicerId;
            RemoveQuest(quest, persistentData.questsData);
            persistentData.questsObjectiveData.RemoveAll((qo) => qo.juicerId == juicerId);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public JuiceQuestLogic GetQuest(int juicerId)
        {
            // First quest whose juicerId matches, skipping null entries; null if none matches.
            return _quests.Find(quest => quest != null && quest.juicerId == juicerId); 
        }
        
        /// <summary>
        /// Works out which resources the order lacks, prices them in extra bucks, and grants the
        /// missing resources only if that payment succeeds; returns whether it did.
        /// </summary>
        public bool BuyShortageOfJuices(JuiceQuestLogic quest)
        {
            Cost order = quest.order;
            
            Cost shortageCost = playerProfile.GetShortageCost(order);
            Cost price = playerProfile.storage.GetExtraBucksPrice(shortageCost, null, true);
            bool extraBucksSpend = playerProfile.SpendMoney(price, new Analytics.MoneyInfo("", ""), false);
            if (extraBucksSpend) {
                playerProfile.AddReward(shortageCost, new Analytics.MoneyInfo("", ""), true, false);
                return true;
            }
            return false;
        }
        
        #region IPersistentData impl

        void IPersistent.InitDefaultData()
        {
        }

        bool IPersistent.Deserialize(object obj)
        {
            // as with a nullable struct gives null unless obj is a boxed PersistentData, in which
            // case false is returned and nothing is loaded.
            PersistentData? persistentData_ = obj as PersistentData?;
            if (persistentData_ != null) {
                this.persistentData = persistentData_.Value;
                // A stored value may lack either list; empty ones are made so later Add and
                // RemoveAll calls work.
                if (this.persistentData.questsObjectiveData == null) this.persistentData.questsObjectiveData = new List<PersistentData.JuiceQuestObjectiveDataWrapper>(initialQuestsObjectivesCapacity);
                if (this.persistentData.questsData != null) {
                    foreach (JuiceQuestData questData in this.persistentData.questsData) {
                        // The quest is logged but still rebuilt.
                        if (questData.juicerId == -1 && questData.timer == null) {
                            UnityEngine.Debug.LogError("JuiceQuestManager.IPersistent.Deserialize juicerId == -1 && timer == null");
                        }
                        // Objectives are gathered by juicerId, in stored order, to rebuild this
                        // quest's logic.
                        IEnumerable<PersistentData.JuiceQuestObjectiveDataWrapper> objectives = this.persistentData.questsObjectiveData.Where((objective) => objective.juicerId == questData.juicerId);
                        IEnumerable<JuiceQuestObjectiveData> selectedObjectives = objectives.Select((objective) => { return objective.data; });
                        JuiceQuestObjectiveData[] selectedObjectivesArray = selectedObjectives.ToArray();
                        // Passes null for the data list, since the loaded questsData already holds
                        // this quest's data.
                        AddQuest(new JuiceQuestLogic(questData, selectedObjectivesArray, gameCore), null);
                    }
                } else {
                    this.persistentData.questsData = new List<JuiceQuestData>(initialQuestsCapacity);
                }
                return true;
            }
            return false;
        }

        object IPersistent.Serialize()
        {
            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            if (!success) {
                // A failed load discards everything, leaving no quests.
                persistentData.questsData.Clear();
                persistentData.questsObjectiveData.Clear();
                _quests.Clear();
            }
            else
            {
                // On success, objective entries whose juicerId matches no quest data are dropped,
                // so they can't attach to a later quest for that juicer on the next load.
                persistentData.questsObjectiveData.RemoveAll(qo => !persistentData.questsData.Any(q=>q.juicerId == qo.juicerId));
            }
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            // Lets each rebuilt quest catch up with the time that passed since the save.
            foreach (JuiceQuestLogic quest in _quests)
            {
                quest.OnPostLoad(timePassedSinceSave);
            }
        }

        void IPersistent.OnLoadSkipped()
        {
        }
        #endregion
    }
}
