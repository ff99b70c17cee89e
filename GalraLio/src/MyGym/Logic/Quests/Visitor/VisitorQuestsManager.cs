/*
 * Manages quests tied to gym visitors. It generates a random list of objectives for each visitor
 * and tracks the quests in the base manager's list. Alongside that it keeps a persistent store:
 * the quest data, plus a flat list of objective records keyed by visitor id. Generation reads
 * balance tables and the player level, and gives the equipment selector a filter that turns down
 * equipment already wanted by too many visitors. Static character events refresh the view and
 * advance progress when an exercise finishes, and the completion, claim, skip and timeout paths
 * each schedule a save. Loading rebuilds quests from the stored records, reattaches callbacks and
 * drops objective records that no longer have a quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Features;
using GalraLio.MyGym.Core.Utilities;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.BalanceData.QuestsBalance;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Presentation.Quests;
using GalraLio.MyGym.View;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    public class VisitorQuestsManager : BaseQuestManager<VisitorQuestLogic, VisitorQuestData>, IPersistent
    {
        #region Fields

        /// <summary>
        /// Three times the quest capacity, because RandomObjectivesCount returns at most three
        /// objectives per quest.
        /// </summary>
        static readonly int initialQuestsObjectivesCapacity = initialQuestsCapacity * 3;

        /// <summary>
        /// A struct field, so the assignments below change it in place. Serialize boxes a copy of
        /// it, but both lists inside are shared references.
        /// </summary>
        VisitorQuestsManager.PersistentData persistentData;
        VisitorQuestBalance balance;

        #endregion

        #region Properties

        /// <summary>
        /// NewVisitorQuest and RemoveQuest check this for null, but Start, the event handlers,
        /// OnQuestCompleted and the load callbacks call it directly. It therefore has to be
        /// assigned before any of those run.
        /// </summary>
        public PresentationQuestsVisitor presenter { private get; set; }
        public LogicTrainers trainers { get { return gameCore.trainers; } }

        public Priority LoadPriority { get { return Priority.High; } }

        string IPersistent.propertyName { get { return "VisitorQuests"; } }
        Type IPersistent.propertyType { get { return typeof(VisitorQuestsManager.PersistentData); } }

        #endregion

        #region Constructors

        public VisitorQuestsManager(IGameCore gameCore) : base(gameCore)
        {
            // Balance values are read once here and used by every random roll in quest generation.
            balance = DataTables.instance.balanceData.Quests.VisitorQuests;
            persistentData.questsData = new List<VisitorQuestData>(initialQuestsCapacity);
            persistentData.questsObjectiveData = new List<PersistentData.VisitorQuestObjectiveDataWrapper>(initialQuestsObjectivesCapacity);

            // These static subscriptions outlive the instance unless OnDestroy removes them, which
            // it does with the matching handlers.
            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += OnPersonBirthEvent;
            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterDeathEvent.Delegate, int>.Event += OnPersonDeathEvent;
            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent;
            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event += OnCharacterFinishingExerciseEvent;
        }

        public void Start()
        {
            presenter.ScheduleUpdateView();
        }

        #endregion

        #region Public Methods

        public override void OnDestroy()
        {
            base.OnDestroy();

            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= OnPersonBirthEvent;
            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterDeathEvent.Delegate, int>.Event -= OnPersonDeathEvent;
            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent;

            GalraLio.MyGym.Core.EventSystem.StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event -= OnCharacterFinishingExerciseEvent;
        }

        /// <summary>
        /// Uses a fixed fatigue of 0.5 and the current player level as the level access.
        /// </summary>
        public VisitorQuestLogic NewVisitorQuest(VisitorQuestData visitorQuestData)
        {
            var generatedQuest = GenerateRandomQuest
            (
                visitorQuestData,
                0.5f,
                playerProfile.level
            );

            if (presenter != null)
                presenter.ScheduleUpdateView();

            return generatedQuest;
        }

        /// <summary>
        /// The quest and its data entry are removed first. Then every objective record with the
        /// same visitor id is dropped, so the two persistent lists stay consistent.
        /// </summary>
        public void RemoveQuest(VisitorQuestLogic quest)
        {
            int visitorId = quest.VisitorId;
            RemoveQuest(quest, persistentData.questsData);

            persistentData.questsObjectiveData.RemoveAll(qo => qo.visitorId == visitorId);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            if (presenter != null)
                presenter.ScheduleUpdateView();
        }

        /// <summary>
        /// Installed as RemoveObjectives_Callback by AddQuest. It empties the quest's objectives
        /// and their stored records but keeps the quest itself.
        /// </summary>
        private void OnRemoveObjectives(VisitorQuestLogic quest)
        {
            int visitorId = quest.VisitorId;

            persistentData.questsObjectiveData.RemoveAll(qo => qo.visitorId == visitorId);
            quest.Objectives.Clear();
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            if (presenter != null)
                presenter.ScheduleUpdateView();
        }

        public VisitorQuestLogic GetVisitorQuest(int characterId)
        {
            // A linear search; List.Find returns null when no quest matches the character id.
            return _quests.Find(quest => quest != null && quest.VisitorId == characterId);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// GenerateRandomQuest uses this count to ask for simple exercises while two or fewer such
        /// quests exist.
        /// </summary>
        public int CountQuestWithSimpleExercises()
        {
            int count = 0;
            foreach(var quest in quests)
            {
                if (!quest.IsSimpleExcercises)
                    continue;
                count++;
            }
            return count;
        }

        /// <summary>
        /// True as soon as any quest is flagged for both simple exercises and simple equipment.
        /// When none is, generation excludes golden equipment.
        /// </summary>
        public bool AvailableQuestWith_SimpleExeOnSimpleEquip()
        {
            foreach(var quest in quests)
            {
                if (!quest.IsSimpleExcercises)
                    continue;
                if (quest.IsSimpleEquipment)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts equipment with this id in the club room whose state is one of the listed states.
        /// </summary>
        private int GetEquipNotAssemblingCount(int equipId)
        {
            EquipmentState[] stateArr =
            {
                EquipmentState.Broken,
                EquipmentState.Idle,
                EquipmentState.Locked,
                EquipmentState.Repairing,
                EquipmentState.ShopMode,
                EquipmentState.Waiting,
                EquipmentState.Working,
                EquipmentState.WorkPending
            };

            string currentRoomName = gameCore.roomManager.GetRoomNameOfType(RoomType.Club);

            return gameCore.equipmentManager.GetEquipmentsCount
            (
                equipId, EstateType.Subtype.Training, currentRoomName, null, stateArr
            );
        }

        private int GetVisitorsCountWantingThisEquip(int equipId)
        {
            return quests.Count (q => q.HasUncompletedExerciseOnEquipment (equipId) );
        }

        /// <summary>
        /// Relevant unless the visitors wanting it exceed the available count plus one. With 2
        /// machines, 3 wanting visitors passes (3 &gt; 3 is false), but 4 wanting visitors fails.
        /// </summary>
        private bool IsEquipmentRelevant(EstateType equip)
        {
            int equipRelevantCount = GetEquipNotAssemblingCount(equip.id);
            int visitorsWantingThisEquipCount = GetVisitorsCountWantingThisEquip(equip.id);

            bool tooMuchWantersForThisEquip =
                visitorsWantingThisEquipCount
                >
                equipRelevantCount + 1;

            return !tooMuchWantersForThisEquip;
        }

        public VisitorQuestLogic GenerateRandomQuest(VisitorQuestData visitorQuestData, float fatigue, int levelAccess)
        {
            // Once a third simple-exercise quest exists, new objectives stop asking for simple
            // exercises.
            bool setSimpleAsCurExerciseFlag = CountQuestWithSimpleExercises() <= 2;

            bool excludeGolden = (AvailableQuestWith_SimpleExeOnSimpleEquip() == false);
            var quest = new VisitorQuestLogic(visitorQuestData, gameCore);
            int objectivesCount = RandomObjectivesCount(fatigue, levelAccess);

            bool wantToBeSportsman = UnityEngine.Random.value <= balance.sportsmanCreationChance && playerProfile.level >= balance.sportsmanCreationStartLevel;

            // One piece of equipment is requested per objective, and the loop indexes it by i. The
            // returned list must therefore hold at least objectivesCount entries.
            var equipments = gameCore.quests.exerciseEquipSelector.GetRandomEquipment
            (
                gameCore.playerProfile.level,
                excludeGolden,
                IsEquipmentRelevant,
                objectivesCount
            );

            for (int i = 0; i < objectivesCount; i++)
            {
                VisitorQuestObjectiveData objective = new VisitorQuestObjectiveData();

                // Unity's integer Range excludes its maximum, so the roll is 1 to 99. Below
                // statsObjectiveFromLevel it is forced to 1, which picks an exercise objective
                // whenever exerciseProbability is at least 1.
                int exerciseTypeOrExerciseRandom = UnityEngine.Random.Range(1, 100);
                if (levelAccess < balance.statsObjectiveFromLevel)
                    exerciseTypeOrExerciseRandom = 1;

                if (exerciseTypeOrExerciseRandom <= balance.exerciseProbability)
                {
                    objective.type = VisitorQuestType.Exercise;
                    objective.exercise = gameCore.quests.exerciseEquipSelector.GetRandomExercise
                    (
                        gameCore.playerProfile.level,
                        equipments[i],
                        setSimpleAsCurExerciseFlag
                    );
                    objective.iterationsGoal = RandomExerciseIterations(fatigue, levelAccess);
                }
                else
                {
                    objective.type = VisitorQuestType.Stats;
                    objective.exerciseType = gameCore.quests.exerciseEquipSelector.GetRandomExerciseType(gameCore.playerProfile.level);

                    // Integer Range excludes its maximum. At level 12, ceil(2.4) = 3, so the
                    // multiplier is 1 or 2.
                    var randomCoef = UnityEngine.Random.Range(1, (int)System.Math.Ceiling(levelAccess * 0.2));
                    objective.iterationsGoal = randomCoef * RandomExerciseTypeIterations(fatigue, levelAccess);
                }

                // Even when the visitor wants to become a sportsman, the reward falls back to
                // standard until the sport club room has an expand stage above zero.
                objective.rewardType =
                    (wantToBeSportsman
                        && gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)) > 0)
                        ? QuestRewardType.BecameSportsmen : QuestRewardType.Standart;

                quest.AddObjective(objective);
                // Objectives are stored flat, keyed by visitor id. Deserialize regroups them by
                // that id to rebuild each quest.
                persistentData.questsObjectiveData.Add(new PersistentData.VisitorQuestObjectiveDataWrapper(visitorQuestData.visitorId, objective));
            }

            if (wantToBeSportsman)
                UnityEngine.Debug.LogFormat("Visitor {0} will became a sportsmen!", visitorQuestData.visitorId);

            // Only set here and in OnLoaded, because quests rebuilt during Deserialize get only
            // the remove-objectives callback from AddQuest.
            quest.OnTrySkipVisitorQuest_Callback = TryToSkipQuest;
            AddQuest(quest, persistentData.questsData);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return quest;
        }

        ///////////////
        //// EVENTS
        ///////////////
        public IRoomManager roomManager { get { return gameCore.roomManager; } }
        /// <summary>
        /// Only visitors carrying a quest make progress, and the step is credited with the
        /// equipment's upgrade level.
        /// </summary>
        private void OnCharacterFinishingExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            var visitor = person as PersonVisitor;
            if (visitor == null)
                return;
            var quest = visitor.visitorQuest;
            if (quest != null)
                quest.CompleteStep(exercise, equipment.upgradeLevel);
        }

        /// <summary>
        /// Up to max_1_objectiveToLevel there is always one objective. Otherwise, with thresholds
        /// of 50 and 30, rolls 1–50 give 1, 51–80 give 2 and 81–99 give 3. Up to
        /// max_2_objectivesToLevel the result is then capped at 2.
        /// </summary>
        private int RandomObjectivesCount(float fatigue, int levelAccess)
        {
            if (levelAccess <= balance.max_1_objectiveToLevel)
                return 1;

            int objectivesRandom = UnityEngine.Random.Range(1, 100);
            int maxObjectivesCount = 1;

            if (objectivesRandom <= balance.objectiveCountPercentThreshold_1)
                maxObjectivesCount = 1;
            else
            if (objectivesRandom <= balance.objectiveCountPercentThreshold_1 + balance.objectiveCountPercentThreshold_2)
                maxObjectivesCount = 2;
            else
                maxObjectivesCount = 3;

            if (levelAccess <= balance.max_2_objectivesToLevel)
                maxObjectivesCount = UnityEngine.Mathf.Min(maxObjectivesCount, 2);

            return maxObjectivesCount;
        }

        private int RandomExerciseTypeIterations(float fatigue, int levelAccess)
        {
            // Stats objectives at level 1 always need a single iteration.
            if (levelAccess == 1)
                return 1; //simple!

            return RandomExerciseIterations(fatigue, levelAccess);
        }

        /// <summary>
        /// The level band sets a ceiling, and Range(1, ceiling + 1) picks uniformly up to and
        /// including it. Level 15 gives a ceiling of 3, so 1–3 iterations; levels below 8 always
        /// give 1.
        /// </summary>
        private int RandomExerciseIterations(float fatigue, int levelAccess)
        {
            int exerciseIterations = 1;

            if (levelAccess >= 8 && levelAccess <= 11)
                exerciseIterations = 2;
            else
            if (levelAccess >= 12 && levelAccess <= 18)
                exerciseIterations = 3;
            else
            if (levelAccess >= 19 && levelAccess <= 24)
                exerciseIterations = 4;
            else
            if (levelAccess >= 25 && levelAccess <= 30)
                exerciseIterations = 5;
            else
            if (levelAccess >= 31)
                exerciseIterations = 6;

            return UnityEngine.Random.Range(1, exerciseIterations + 1);
        }

        private void OnPersonBirthEvent(Person person, bool restored, CharacterDestination spawnDestination)
        {
            // Births restored from a save do not trigger a refresh; load callbacks refresh the
            // view instead.
            if (!restored)
                presenter.ScheduleUpdateView();
        }

        private void OnCharacterEnteredRoomEvent(Person person)
        {
            presenter.ScheduleUpdateView();
        }

        private void OnPersonDeathEvent(int id)
        {
            presenter.ScheduleUpdateView();
        }

        /// <summary>
        /// An expired quest goes through the full RemoveQuest path, so its objective records are
        /// dropped and a save is scheduled.
        /// </summary>
        protected override void OnTimeRunOut(BaseQuestLogic<VisitorQuestData> quest)
        {
            VisitorQuestLogic visitorQuest = quest as VisitorQuestLogic;

            if (visitorQuest != null)
                RemoveQuest(visitorQuest);
        }

        /// <summary>
        /// The base handler runs first. The analytics event then reports the coin reward with its
        /// multiplier applied, alongside the multiplier itself.
        /// </summary>
        protected override void OnQuestCompleted(BaseQuestLogic<VisitorQuestData> quest)
        {
            base.OnQuestCompleted(quest);
            UnityEngine.Debug.Log(">>> VisitorQuestsManager.OnQuestCompleted");
            presenter.ScheduleUpdateView();
            
            var reward = quest.Reward;
            GalraLio.MyGym.Core.PersistentCore.instance.Analytics.GameEvent
            (
                "VisitorQuestComplete",
                new GameEventParam("Level", gameCore.playerProfile.level),
                new GameEventParam("Reward Coins amount", reward.ActiveCoinsRewardWithMultiplier),
                new GameEventParam("Reward Coins multiplier", reward.activeCoinsMultiplier),
                new GameEventParam("Reward XP amount", reward.experience),
                new GameEventParam("Reward Sportsmen", reward.rewardType == QuestRewardType.BecameSportsmen ? "yes" : "no")
            );

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        protected override void OnQuestClaimed(BaseQuestLogic<VisitorQuestData> quest)
        {
            // Coins are paid only for standard rewards, so a sportsman reward grants experience
            // here but no coins. The claimed request is sent before the character quits.
            if (quest is VisitorQuestLogic)
            {
                GalraLio.MyGym.Logic.Persons.Person character = gameCore.personManager.GetPerson((quest as VisitorQuestLogic).VisitorId);

                var reward = quest.Reward;
                if (reward.coins > 0 && reward.rewardType == QuestRewardType.Standart)
                    playerProfile.AddCoins(reward.ActiveCoinsRewardWithMultiplier, new MoneyInfo("ClientQuest", "ClientQuest"), true);
                if (reward.experience > 0)
                    playerProfile.AddExperience(reward.experience, true);

                GalraLio.MyGym.Core.EventSystem.StaticEvent<VisitorQuestClaimedRequest.Delegate, GalraLio.MyGym.Logic.Persons.Person>.Send(character);
                character.Quit();

                //achievements
                GalraLio.MyGym.Core.EventSystem.StaticEvent<TrainVisitor.Delegate>.Send();

                Sound.instance.Claim();
            }
            
            base.OnQuestClaimed(quest);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        /// <summary>
        /// The quest is removed only when SpendMoney reports that the skip price was paid;
        /// otherwise nothing changes.
        /// </summary>
        protected void TryToSkipQuest(VisitorQuestLogic quest)
        {
            if (playerProfile.SpendMoney(quest.PriceToSkip(), new MoneyInfo("Skip", "Visitor")))
                RemoveQuest(quest);
        }

        /// <summary>
        /// Every quest added through this override gets the remove-objectives callback, including
        /// those rebuilt in Deserialize.
        /// </summary>
        protected override void AddQuest(VisitorQuestLogic quest, ICollection<VisitorQuestData> dataStorage)
        {
            base.AddQuest(quest, dataStorage);
            quest.RemoveObjectives_Callback = OnRemoveObjectives;
        }

        #endregion

        #region IPersistent

        void IPersistent.InitDefaultData()
        {
        }

        /// <summary>
        /// Only PersistentData payloads are accepted; anything else returns false and leaves the
        /// state untouched.
        /// </summary>
        bool IPersistent.Deserialize(object obj)
        {
            if (obj is VisitorQuestsManager.PersistentData)
            {
                persistentData = (VisitorQuestsManager.PersistentData)obj;
                // Saves without objective records get an empty list, so the later filtering and
                // RemoveAll calls work.
                if (persistentData.questsObjectiveData == null)
                    persistentData.questsObjectiveData = new List<PersistentData.VisitorQuestObjectiveDataWrapper>(initialQuestsObjectivesCapacity);
                if (persistentData.questsData != null)
                {
                    foreach (var questData in persistentData.questsData)
                    {
                        // This is only logged; the quest is still rebuilt.
                        if (questData.visitorId == -1 && questData.timer == null)
                        {
                            UnityEngine.Debug.LogError("VisitorQuestManager.IPersistent.Deserialize visitorId == -1 && timer == null");
                        }

                        // Objectives are matched to a quest purely by visitor id. Two quest
                        // entries with the same id would each receive the other's objectives too.
                        var objectivesData = persistentData.questsObjectiveData.Where(objective => objective.visitorId == questData.visitorId).Select(objective => objective.data);
                        var quest = new VisitorQuestLogic(questData, objectivesData.ToArray(), gameCore);
                        // Passes null storage because questsData already holds the loaded entries.
                        AddQuest(quest, null);
                    }
                }
                else
                    persistentData.questsData = new List<VisitorQuestData>(initialQuestsCapacity);

                return true;
            }

            return false;
        }

        object IPersistent.Serialize() => persistentData;

        void IPersistent.OnPreLoad()
        {
        }

        /// <summary>
        /// On failure, both persistent lists and the live quest list are cleared together. On
        /// success, skip callbacks are reattached and objective records whose visitor id has no
        /// quest data are pruned.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
            {
                persistentData.questsData.Clear();
                persistentData.questsObjectiveData.Clear();
                _quests.Clear();
            }
            else
            {
                foreach (var quest in quests)
                    quest.OnTrySkipVisitorQuest_Callback = TryToSkipQuest;

                persistentData.questsObjectiveData.RemoveAll
                (
                    qo => !persistentData.questsData.Any(q => q.visitorId == qo.visitorId)
                );
            }
        }

        /// <summary>
        /// Elapsed time since the save goes to every quest before the view is refreshed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (var quest in _quests)
            {
                quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }

            presenter.ScheduleUpdateView();
        }

        void IPersistent.OnLoadSkipped()
        {
            presenter.ScheduleUpdateView();
        }

        #endregion

        #region Temporary

        /// <summary>
        /// The layout written to the save. The visitor id in each wrapper is the only link between
        /// an objective and its quest data.
        /// </summary>
        private struct PersistentData
        {
            public struct VisitorQuestObjectiveDataWrapper
            {
                public int visitorId;
                public VisitorQuestObjectiveData data;

                public VisitorQuestObjectiveDataWrapper(int visitorId, VisitorQuestObjectiveData data)
                {
                    this.visitorId = visitorId;
                    this.data = data;
                }
            }

            public List<VisitorQuestData> questsData;
            public List<VisitorQuestObjectiveDataWrapper> questsObjectiveData;
        }

        #endregion
    }
}
