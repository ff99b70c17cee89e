/*
 * Keeps the juice quests attached to juicer characters and their saved state. NewQuest builds a
 * quest with random juice objectives scaled by player level. It records both the quest data and
 * each objective in the persistent struct, where objectives sit in one flat list linked to their
 * quest only by juicerId. On load, Deserialize regroups objectives by juicerId into quest logic,
 * and OnLoaded drops objectives left without a quest. Selecting a juicer sets lastSelectedQuest,
 * which TryCompleteSelectedQuest then pays for and turns into a drink exercise; claiming a quest
 * grants rewards and removes its data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Quests;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Juicer
{
    public class JuiceQuestManager : BaseQuestManager<JuiceQuestLogic, JuiceQuestData>, IPersistent
    {
        /// <summary>
        /// Starting list capacity for quests; the objective lists get three times this, which is
        /// 24.
        /// </summary>
        protected static readonly int initialQuestsCapacity = 8;
        
        /// <summary>
        /// Cached from gameCore in the constructor; NewQuest draws its random juice types from it.
        /// </summary>
        private LogicJuiceBar juiceBar;

        /// <summary>
        /// Quest of the juicer most recently selected; OnSetSelectionEvent sets it, and
        /// TryCompleteSelectedQuest reads it and fails while it is null.
        /// </summary>
        private JuiceQuestLogic lastSelectedQuest;

        /// <summary>
        /// Can only be set from outside. It must be assigned before a juicer with a quest is
        /// selected, or before an order falls short, because both of those paths call it directly.
        /// </summary>
        public PresentationQuestsJuicer presenter { private get; set; }

        public JuiceQuestManager(IGameCore gameCore) : base(gameCore)
        {
            juiceBar = gameCore.juiceBar;

            // InitDefaultData leaves the data untouched, so these empty lists are what NewQuest
            // writes into when no save is loaded.
            persistentData.questsData = new List<JuiceQuestData>(initialQuestsCapacity);
            persistentData.questsObjectiveData = new List<PersistentData.JuiceQuestObjectiveDataWrapper>(initialQuestsObjectivesCapacity);

            // Unsubscribed in OnDestroy; the handler keeps lastSelectedQuest in step with the
            // selected juicer.
            SetSelectionEvent.Event += OnSetSelectionEvent;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            SetSelectionEvent.Event -= OnSetSelectionEvent;
        }

        #region IPersistent

        string IPersistent.propertyName => "JuiceQuests";

        private PersistentData persistentData;

        Type IPersistent.propertyType => typeof(PersistentData);

        void IPersistent.InitDefaultData()
        {
        }

        /// <summary>
        /// Accepts only a boxed PersistentData and returns false for anything else. The objective
        /// list is made non-null first, because each quest's objectives are looked up in it by
        /// juicerId.
        /// </summary>
        bool IPersistent.Deserialize(object obj)
        {
            if (obj is PersistentData)
            {
                persistentData = (PersistentData) obj;

                if (persistentData.questsObjectiveData == null)
                    persistentData.questsObjectiveData = new List<PersistentData.JuiceQuestObjectiveDataWrapper>(initialQuestsObjectivesCapacity);

                if (persistentData.questsData != null)
                {
                    foreach (var questData in persistentData.questsData)
                    {
                        // A quest with neither a juicer nor a timer is logged but still restored.
                        if (questData.juicerId == -1 && questData.timer == null)
                            Debug.LogError("JuiceQuestManager.IPersistent.Deserialize juicerId == -1 && timer == null");
                        
                        // Collects every saved objective that shares this quest's juicerId; for
                        // example, wrappers for juicers 3, 3 and 5 give the quest for juicer 3 two
                        // objectives.
                        var bacObjectiveData = from objective in persistentData.questsObjectiveData
                            where objective.juicerId == questData.juicerId
                            select objective.data;

                        // CanSpend and RemoveQuest are handed to the quest as callbacks, as in
                        // NewQuest.
                        var q = new JuiceQuestLogic(questData, bacObjectiveData.ToArray(), playerProfile.CanSpend, RemoveQuest);
                        // Passes null where NewQuest passes questsData, since this questData
                        // already comes from that list.
                        AddQuest(q, null);
                    }
                }
                else
                {
                    // Keeps later NewQuest calls from adding to a null list.
                    persistentData.questsData = new List<JuiceQuestData>(initialQuestsCapacity);
                }

                return true;
            }
            else
                return false;
        }

        object IPersistent.Serialize()
        {
            // Returns the struct as stored; its lists are the same instances the manager keeps
            // editing.
            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            // A failed load discards both saved lists and all live quests, leaving an empty but
            // usable state.
            if (!success)
            {
                persistentData.questsData.Clear();
                persistentData.questsObjectiveData.Clear();
                
                _quests.Clear();
                return;
            }

            // Drops objectives whose juicerId matches no quest. For example, with objectives for
            // juicers 3 and 5 but a quest only for juicer 3, just the juicer 3 entries are kept,
            // so orphans do not pile up in the save.
            persistentData.questsObjectiveData.RemoveAll(qo =>
                                                             {
                                                                 return !persistentData.questsData.Any(q => q.juicerId == qo.juicerId);
                                                             });
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Lets each restored quest account for the time elapsed since the save.
            foreach (var quest in _quests)
                quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
        }

        void IPersistent.OnLoadSkipped()
        {
        }

        public Priority LoadPriority => Priority.High;

        #endregion

        public event Action onQuestClaimed;

        /// <summary>
        /// Only juicer selections matter here. Selecting a juicer without a quest sets
        /// lastSelectedQuest to null, while selecting anyone else leaves it unchanged; the selected
        /// and focus flags are ignored.
        /// </summary>
        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            if (person is PersonJuicer)
            {
                lastSelectedQuest = GetQuest(person.id);
                if (lastSelectedQuest != null)
                {
                    presenter.UpdateOrder(lastSelectedQuest);
                }
            }
        }

        /// <summary>
        /// Totals how much of one juice the open orders need. Quests that are still new, or whose
        /// juicer has already started drinking, are left out, as are quests whose juicer is not
        /// found as a PersonJuicer.
        /// </summary>
        public int CountJuiceInQuests(ResourceType juiceId)
        {
            int count = 0;

            foreach (var quest in quests)
            {
                var juicer = gameCore.personManager.GetPerson(quest.JuicerId) as PersonJuicer;
                if (juicer == null) continue;
                if (!quest.IsNew && !juicer.drinkStarted)
                    count += quest.CountJuiceInObjectives(juiceId);
            }

            return count;
        }

        /// <summary>
        /// Requires a selected quest that is not yet completed. Outside the tutorial the order cost
        /// must be affordable; otherwise the presenter is asked to offer the missing juices and
        /// false is returned. Money is spent and objectives are completed only after the juicer
        /// actually starts the drink exercise, so a refused drink costs nothing.
        /// </summary>
        public bool TryCompleteSelectedQuest()
        {
            if (lastSelectedQuest == null)
            {
                Debug.LogError("TryCompleteSelectedQuest lastSelectedQuest == null");
                return false;
            }
            else if (lastSelectedQuest.Completed)
            {
                Debug.LogError("TryCompleteSelectedQuest : quest already completed");
                return false;
            }

            // During the tutorial the order is neither checked for affordability nor charged.
            bool isUnderTutorial = gameCore.quests.tutorial.isRunning;
            Cost orderCost = lastSelectedQuest.Order;

            if (playerProfile.CanSpend(orderCost, false) || isUnderTutorial)
            {
                var juicer = gameCore.personManager.GetPerson(lastSelectedQuest.JuicerId) as PersonJuicer;

                if (juicer == null)
                {
                    Debug.LogError("TryCompleteSelectedQuest wrong juicer ID");
                    return false;
                }
                int drinkExerciseId = lastSelectedQuest.ExerciseId;
                Exercise drinkingExercise;
                if (DataTables.instance.exercises.TryGetValue(drinkExerciseId, out drinkingExercise))
                {

                    bool exerciseStarted = juicer.Drink(drinkingExercise, lastSelectedQuest.DrinkSeconds);

                    if (exerciseStarted)
                    {
                        if (!isUnderTutorial) playerProfile.SpendMoney(orderCost, new MoneyInfo(), false);
                        lastSelectedQuest.CompleteAllObjectives();
                        return true;
                    }
                    else
                    {
                        // Falls through to the final false return without charging the player.
                        Debug.LogWarning("JuiceQuestManager : juicer can't drink");
                    }
                }
                else
                {
                    Debug.LogErrorFormat("JuiceQuestManager : Cannot find drinking exercise with id: {0}", drinkExerciseId);
                    return false;
                }
            }
            else
            {
                presenter.BuyShortageOfJuices(lastSelectedQuest);
            }

            return false;
        }

        /// <summary>
        /// Grants experience and coins and reports the completion. It then removes the quest from
        /// the manager, from its saved data and from its juicer before notifying onQuestClaimed
        /// listeners.
        /// </summary>
        protected override void OnQuestClaimed(BaseQuestLogic<JuiceQuestData> quest)
        {
            QuestReward reward = quest.Reward;
            JuiceQuestLogic juiceQuest = quest as JuiceQuestLogic;

            playerProfile.AddExperience(reward.experience, true);
            playerProfile.AddCoins(reward.coins, new MoneyInfo("JuicerQuest","Complete"), true, false);

            CompleteJuiceQuest.Send();

            PersistentCore.instance.Analytics.GameEvent("Juicer Quest", new GameEventParam[]
            {
                new GameEventParam("Level", gameCore.playerProfile.level),
                new GameEventParam("Reward Coins amount", reward.coins),
                new GameEventParam("Reward XP amount", reward.experience)
            });

            // Also deletes this juicer's saved objectives and schedules a save.
            RemoveQuest(juiceQuest);

            var juicer = gameCore.personManager.GetPerson(juiceQuest.JuicerId) as PersonJuicer;
            if (juicer != null)
                juicer.RemoveQuest();

            if (onQuestClaimed == null)
                return;

            onQuestClaimed();
        }

        /// <summary>
        /// The juice-type limit scales with level: level 10 or below gives 1, up to 15 gives 2, up
        /// to 20 gives 3, and above that 4.
        /// </summary>
        public JuiceQuestLogic NewQuest(JuiceQuestData juiceQuestData)
        {
            var juicesCount = 0;
            if (playerProfile.level <= 10)
            {
                juicesCount = 1;
            }
            else if (playerProfile.level <= 15)
            {
                juicesCount = 2;
            }
            else if (playerProfile.level <= 20)
            {
                juicesCount = 3;
            }
            else
            {
                juicesCount = 4;
            }

            // Integer Random.Range excludes its upper bound, so at level 12 (juicesCount 2) this
            // asks for 1 or 2 juice types.
            List<ResourceType> juiceTypes = juiceBar.GetRandomJuices(UnityEngine.Random.Range(1, juicesCount + 1));

            JuiceQuestLogic quest = new JuiceQuestLogic(juiceQuestData, playerProfile.CanSpend, RemoveQuest);

            foreach (var juiceType in juiceTypes)
            {
                // Integer Random.Range(1, 2) always yields 1, so each objective asks for a single
                // juice.
                var objectiveData = new JuiceQuestObjectiveData
                {
                    amount = UnityEngine.Random.Range(1, 2),
                    juiceId = juiceType
                };

                quest.AddObjective(objectiveData);

                // Each objective is also saved in the flat list, tagged with the juicer id so
                // Deserialize can regroup it.
                persistentData.questsObjectiveData.Add(new PersistentData.JuiceQuestObjectiveDataWrapper(juiceQuestData.juicerId, objectiveData));
            }

            AddQuest(quest, persistentData.questsData);

            // Saves this frame so the new quest and its objectives persist together.
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return quest;
        }

        /// <summary>
        /// Reads juicerId before removal, then deletes every saved objective with that id. This
        /// assumes one quest per juicer; GetQuest likewise returns only the first match.
        /// </summary>
        public void RemoveQuest(JuiceQuestLogic quest)
        {
            int juicerId = quest.JuicerId;
            
            RemoveQuest(quest, persistentData.questsData);
            
            persistentData.questsObjectiveData.RemoveAll(qo => qo.juicerId == juicerId);
            
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public JuiceQuestLogic GetQuest(int juicerId)
        {
            return _quests.Find(quest => quest != null && quest.JuicerId == juicerId);
        }

        /// <summary>
        /// Buys the part of the order the player lacks. The shortage is priced in bucks, and the
        /// missing resources are granted only if that payment succeeds.
        /// </summary>
        public bool BuyShortageOfJuices(JuiceQuestLogic quest)
        {
            Cost orderCost = quest.Order;

            Cost shortageCost = playerProfile.GetShortageCost(orderCost);
            Cost priceInBucks = playerProfile.storage.GetExtraBucksPrice(shortageCost, null, true);

            if (playerProfile.SpendMoney(priceInBucks, new MoneyInfo(), false))
            {
                playerProfile.AddReward(shortageCost, new MoneyInfo(), true, false);
                return true;
            }

            return false;
        }

        #region PersistentData

        private readonly static int initialQuestsObjectivesCapacity = initialQuestsCapacity * 3;
        
        /// <summary>
        /// Persisted shape of the manager's data. It is held by value, but its lists are
        /// references, so edits made through persistentData change the data that Serialize hands
        /// out.
        /// </summary>
        private struct PersistentData
        {
            public List<JuiceQuestData> questsData;
            public List<JuiceQuestObjectiveDataWrapper> questsObjectiveData;
            
            /// <summary>
            /// Pairs one objective with its quest's juicerId, which is the only link between the
            /// two lists.
            /// </summary>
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

        #endregion
    }

}
