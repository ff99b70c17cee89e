/*
 * Owns the juice quests, one per juicer person matched by JuicerId, and ties them to selection,
 * payment, rewards and saving. Selecting a juicer in the scene stores that juicer's quest as
 * lastSelectedQuest and refreshes the order panel. TryCompleteSelectedQuest then charges for the
 * order, starts the drink and completes the objectives. Claiming, reached through the base
 * manager's OnQuestClaimed, pays rewards and removes the quest. NewQuest builds quests with random
 * juices, capping how many kinds by player level. Serialize flattens quests and their objectives
 * into two lists linked by juicer id, and Deserialize rebuilds quests from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Quests;
using UnityEngine;
using strange.extensions.injector.api;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.Juicer
{
    public class JuiceQuestManager : BaseQuestManager<JuiceQuestLogic, JuiceQuestData>, IPersistent<JuiceQuestsSaveModel>, IPersistent
    {
        [Inject]
        public RewardModifiersFactory<JuiceQuestLogic> RewardModifiersFactory { get; set; }
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }
        [Inject]
        public IPersonManager PersonManager { get; set; }
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public GalraLio.MyGym.Core.Strange.Signals.SaveRequested SaveRequested { get; set; }
        [Inject]
        public IAnalytics Analytics { get; set; }
        [Inject]
        public IInjectionBinder Binder { get; set; }

        /// <summary>
        /// Must be assigned before a juicer is selected or a completion lacks juice, because both
        /// paths call it without a null check.
        /// </summary>
        public PresentationQuestsJuicer presenter { private get; set; }

        public event Action onQuestClaimed;

        /// <summary>
        /// Starting capacity for the quest list created when a save holds no quests.
        /// </summary>
        protected static readonly int initialQuestsCapacity = 8;

        private JuiceQuestLogic lastSelectedQuest;

        public Priority LoadPriority => Priority.High;

        public JuiceQuestManager() : base()
        {
            // The handler is added to a static event here and removed in OnDestroy; without the
            // removal, the static event would keep this manager reachable and keep calling it.
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
        }
        
        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            // Selecting any other kind of person leaves lastSelectedQuest as it is.
            if (person is PersonJuicer)
            {

                // Overwritten even when the juicer has no quest, so lastSelectedQuest becomes null
                // and TryCompleteSelectedQuest then fails with a logged error.
                lastSelectedQuest = GetQuest(person.id);
                
                if(lastSelectedQuest != null)
                    presenter.UpdateOrder(lastSelectedQuest);
            }
        }

        /// <summary>
        /// Количество сока в квестах
        /// </summary>
        public int CountJuiceInQuests(StorableType juiceId)
        {
            // Counts juice only in orders still waiting to be served: the juicer must exist, the
            // quest must not be new and drinking must not have started.
            var result = 0;

            foreach (var quest in Quests)
            {
                var personJuicer = PersonManager.GetPerson(quest.JuicerId) as PersonJuicer;

                if (personJuicer != null)
                {
                    if (!quest.IsNew && !personJuicer.drinkStarted)
                    {
                        result += quest.CountJuiceInObjectives(juiceId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Попытка выполнить выбранный задание
        /// </summary>
        public bool TryCompleteSelectedQuest()
        {
            if (lastSelectedQuest != null)
            {
                if(lastSelectedQuest.Completed)
                {
                    Debug.LogError("TryCompleteSelectedQuest : quest already completed");

                    return false;
                }
                
                // While any tutorial runs, the affordability check is bypassed and no money is
                // spent.
                var tutorialRunning = LogicTutorial.IsAnyTutorialRunning;
                var cost = lastSelectedQuest.Order;

                if (PlayerProfile.CanSpend(cost.ToItemPrice()) || tutorialRunning)
                {
                    if (PersonManager.GetPerson(lastSelectedQuest.JuicerId) is PersonJuicer personJuicer)
                    {
                        Exercise drink;
                        // Comes from the first objective; -1 for an empty quest makes the table
                        // lookup fail and log an error.
                        int drinkExerciseId = lastSelectedQuest.ExerciseId;
                        
                        if (DataTables.instance.exercises.TryGetValue(drinkExerciseId, out drink))
                        {
                            // Money is spent only after Drink succeeds, so a refused drink costs
                            // the player nothing.
                            if (personJuicer.Drink(drink, lastSelectedQuest.DrinkSeconds))
                            {
                                if (!tutorialRunning)
                                    PlayerProfile.SpendMoney(cost.ToItemPrice(), SpendingInfo.Empty);

                                // This only completes the objectives; rewards and removal happen
                                // later when the quest is claimed.
                                lastSelectedQuest.CompleteAllObjectives();

                                return true;
                            }
                            else
                            {
                                Debug.LogWarning("JuiceQuestManager : juicer can't drink");
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("JuiceQuestManager : Cannot find drinking exercise with id: {0}", drinkExerciseId);
                        }
                    }
                    else
                        Debug.LogError("TryCompleteSelectedQuest wrong juicer ID");
                }
                else
                {
                    // When the player cannot pay, the presenter is asked to offer buying the
                    // missing juices.
                    presenter.BuyShortageOfJuices(lastSelectedQuest);
                }
            }
            else
            {
                Debug.LogError("TryCompleteSelectedQuest lastSelectedQuest == null");
            }

            return false;
        }

        /// <summary>
        /// Every currency reward item becomes a CurrencyReward, and one experience reward is always
        /// added. After paying, the method sends the completion event and logs analytics. It then
        /// removes the quest (which also requests a save), tells the juicer to drop its quest and
        /// finally raises onQuestClaimed.
        /// </summary>
        protected override void OnQuestClaimed(BaseQuestLogic<JuiceQuestLogic, JuiceQuestData> quest)
        {
            var reward = quest.Reward;

            // If the claimed quest is not a JuiceQuestLogic, questLogic is null here.
            JuiceQuestLogic questLogic = quest as JuiceQuestLogic;

            List<Reward> rewards = new List<Reward>();
            foreach (var coinReward in reward.RewardItems.OfType<CurrencyQuestRewardItem>())
            {
                rewards.Add(new CurrencyReward(coinReward.CalculateTotalReward(), new SpendingInfo("ClientQuest", "ClientQuest")));
            }

            rewards.Add(new ExpReward(reward.experience.baseReward));

            if(rewards.Any()) Rewarder.GiveRewards(rewards.ToArray());

            StaticEvent<CompleteJuiceQuest.Delegate>.Send();
            
            Analytics.GameEvent("Juicer Quest",
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Reward Coins amount", reward.coins), 
                new GameEventParam("Reward XP amount", reward.experience));

            RemoveQuest(questLogic);

            var personJuicer = PersonManager.GetPerson(questLogic.JuicerId) as PersonJuicer;
            if (personJuicer != null)
            {
                personJuicer.RemoveQuest();    
            }

            onQuestClaimed?.Invoke();
        }

        public JuiceQuestLogic NewQuest(JuiceQuestData juiceQuestData)
        {
            var maxOfDifferentTypesOfJuice = 0;

            // Level sets the cap on distinct juices: for example, level 12 gives a cap of 2.
            if (PlayerProfile.level <= 10)
                maxOfDifferentTypesOfJuice = 1;
            else if (PlayerProfile.level <= 15)
                maxOfDifferentTypesOfJuice = 2;
            else if (PlayerProfile.level <= 20)
                maxOfDifferentTypesOfJuice = 3;
            else
                maxOfDifferentTypesOfJuice = 4;

            // Integer Random.Range excludes its upper bound, so at level 12 this requests 1 or 2
            // juices.
            var juices = LogicJuiceBar.GetRandomJuices(UnityEngine.Random.Range(1, maxOfDifferentTypesOfJuice + 1));

            var modifiers = RewardModifiersFactory.CreateListFor(juiceQuestData);

            // The spend check reads the live player profile, and removal is routed back to this
            // manager's RemoveQuest so that a save follows.
            var newQuest = new JuiceQuestLogic(
                juiceQuestData,
                (cost, strict) => PlayerProfile.CanSpend(cost.ToItemPrice()),
                RemoveQuest,
                modifiers);

            // Injects the quest's dependencies before objectives are added or the quest is stored.
            Binder.injector.Inject(newQuest);

            foreach (var juice in juices)
            {

                var objective = new JuiceQuestObjectiveData()
                {
                    amount = UnityEngine.Random.Range(1, 2),
                    juiceId = juice
                };

                newQuest.AddObjective(objective);
            }

            // New quests go to the front of the list, and a save is requested within this frame.
            InsertQuest(newQuest, 0);
            SaveRequested.Dispatch(SaveType.OnThisFrame);

            return newQuest;
        }

        public void RemoveQuest(JuiceQuestLogic quest)
        {
            var juicerId = quest.JuicerId;
            // Removal goes through the base manager first; the save request follows it.
            base.RemoveQuest(quest);

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        public JuiceQuestLogic GetQuest(int juicerId)
        {
            // First quest with the given juicer id, skipping null entries; null when none matches.
            return quests.Find(quest => quest != null && quest.JuicerId == juicerId);
        }

        /// <summary>
        /// Works out only the part of the order the player lacks, prices that part in bucks through
        /// Storage and tries to spend them. On success the missing resources are granted and true
        /// is returned; if the spend fails, nothing is granted and false is returned.
        /// </summary>
        public bool BuyShortageOfJuices(JuiceQuestLogic quest)
        {
            Cost mustHaveJuices = quest.Order;

            ItemPrice priceShortage = PlayerProfile.GetPriceShortage(mustHaveJuices.ToItemPrice());

            Cost extraBucksCost = Storage.GetExtraBucksPrice(priceShortage);
            if (PlayerProfile.SpendMoney(extraBucksCost.ToItemPrice(), SpendingInfo.Empty))
            {
                PlayerProfile.AddPriceAsReward(priceShortage, SpendingInfo.Empty, true);
                return true;
            }

            return false;
        }
        

        void IPersistent.InitDefaultData()
        {
        }

        bool IPersistent<JuiceQuestsSaveModel>.Deserialize(JuiceQuestsSaveModel persistentData)
        {
            if (persistentData.questsData != null)
            {
                // init data for quests
                foreach (var questData in persistentData.questsData)
                {
                    // A quest with juicer id -1 and no timer is logged as an error but is still
                    // rebuilt.
                    if (questData.juicerId == -1)
                    {
                        if (questData.timer == null)
                        {
                            Debug.LogError("JuiceQuestManager.IPersistent.Deserialize juicerId == -1 && timer == null");
                        }
                    }

                    // Objectives are matched to a quest by juicer id; questsObjectiveData must be
                    // non-null whenever questsData is.
                    var questObjectives = persistentData.questsObjectiveData
                        .Where(objective => objective.juicerId == questData.juicerId)
                        .Select(objective => objective.data);

                    var questObjectivesArray = questObjectives.ToArray();
                    
                    var modifiers = RewardModifiersFactory.CreateListFor(questData);

                    var quest = new JuiceQuestLogic(
                        questData,
                        questObjectivesArray,
                        (cost, strict) => PlayerProfile.CanSpend(cost.ToItemPrice()),
                        RemoveQuest,
                        modifiers);
                    
                    Binder.injector.Inject(quest);
                    
                    InsertQuest(quest, 0);
                }

                // Removes from the save model any objective wrappers whose juicer id matches no
                // saved quest.
                persistentData.questsObjectiveData.RemoveAll(
                    qo => !persistentData.questsData.Any(q => q.juicerId == qo.juicerId));
            }
            else
            {
                // A save without a quest list gets an empty one, so later code can add to it.
                persistentData.questsData = new List<JuiceQuestData>(initialQuestsCapacity);
            }

            return true;
        }

        JuiceQuestsSaveModel IPersistent<JuiceQuestsSaveModel>.Serialize()
        {
            var dto = new JuiceQuestsSaveModel()
            {
                questsData = new List<JuiceQuestData>(),
                questsObjectiveData = new List<JuiceQuestsSaveModel.JuiceQuestObjectiveDataWrapper>()
            };

            foreach (var quest in Quests)
            {
                var questData = quest.Serialize();
                dto.questsData.Add(questData);

                foreach (var objective in quest.Objectives)
                {
                    // Each objective is tagged with its quest's juicer id, which Deserialize uses
                    // to regroup them.
                    dto.questsObjectiveData.Add(new JuiceQuestsSaveModel.JuiceQuestObjectiveDataWrapper
                    (
                        questData.juicerId,
                        objective.GetData()
                    ));
                }
            }

            return dto;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            // After a failed load, quests are cleared so no partly rebuilt state remains.
            if (!success)
            {
                quests.Clear();
            }
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Passes the time elapsed since the save to each quest.
            foreach (var quest in quests)
            {
                quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }
        }

        void IPersistent.OnLoadSkipped()
        {
        }
    }
}
