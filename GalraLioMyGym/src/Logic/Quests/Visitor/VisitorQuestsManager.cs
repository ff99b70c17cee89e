/*
 * Manages the quests that gym visitors carry: it creates them with random or given objectives,
 * tracks their progress, hands out rewards when they are claimed, and saves and restores them.
 * Random generation reads the balance tables and the current quests, so that simple exercises and
 * busy equipment are not over-used. Static character events feed exercise progress into each
 * visitor's quest and ask the presenter to refresh. Each new or restored quest goes through
 * InsertQuest, which also wires up the callback for clearing objectives. Changes to the quest list
 * are followed by a save request for the current frame and, in most paths, a view update.
 */
namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using strange.extensions.injector.api;

    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Core.Analytics;
    using GalraLio.MyGym.Core.EventSystem;
    using GalraLio.MyGym.Data;
    using static GalraLio.MyGym.Data.BalanceData.QuestsBalance;
    using GalraLio.MyGym.Data.Estate;
    using GalraLio.MyGym.Data.Person;
    using GalraLio.MyGym.Data.Quests.Visitor;
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
    using GalraLio.MyGym.Logic.Core.Saves;
    using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
    using GalraLio.MyGym.Logic.Currencies;
    using GalraLio.MyGym.Logic.Estate;
    using GalraLio.MyGym.Logic.Estate.Facade;
    using GalraLio.MyGym.Logic.Persons;
    using GalraLio.MyGym.Logic.Persons.Events;
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Quests.Base;
    using GalraLio.MyGym.Logic.Quests.Facade;
    using GalraLio.MyGym.Logic.Rewards;
    using GalraLio.MyGym.Logic.Rewards.Types;
    using GalraLio.MyGym.Logic.Rooms.Facade;
    using GalraLio.MyGym.Logic.Rooms.Types;
    using GalraLio.MyGym.Logic.Serialization;
    using GalraLio.MyGym.Logic.Trainers.Facade;
    using GalraLio.MyGym.Presentation.Quests;
    using GalraLio.MyGym.View;

    using UnityEngine;

    using Debug = GalraLio.Debug;

    public class VisitorQuestsManager : BaseQuestManager<VisitorQuestLogic, VisitorQuestData>, IPersistent<VisitorQuestsSaveModel>, IPersistent
    {

        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public RewardModifiersFactory<VisitorQuestLogic> VisitorRewardModifierFactory { get; set; }
        [Inject] public LogicTrainers LogicTrainers { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public IRoomManager RoomManager { get; set; }

        [Inject] public IPersonManager PersonManager { get; set; }

        [Inject] public IEquipmentManager EquipmentManager { get; set; }

        [Inject] public LogicQuests LogicQuests { get; set; }

        [Inject] public SaveRequested SaveRequested { get; set; }

        [Inject] public IAnalytics Analytics { get; set; }

        [Inject] public GameStarted GameStarted { get; set; }

        /// <summary>
        /// Built on the first read of RegenQuestSkipSettings and reused after that.
        /// </summary>
        ISkipSettings cachedRegenQuestSkipSettings;

        /// <summary>
        /// Write-only from outside. Some handlers below reach it with a null check and some
        /// without, so the callers that skip the check need it to be set first.
        /// </summary>
        public PresentationQuestsVisitor presenter
        {
            private get;
            set;
        }

        public Priority LoadPriority => Priority.High;

        public ISkipSettings RegenQuestSkipSettings
        {
            get
            {
                // The ?? assignment builds the settings object from the balance table once and
                // caches it, so later reads return the same instance.
                return cachedRegenQuestSkipSettings ?? (cachedRegenQuestSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.Quests.VisitorQuests.regenQuestSkipSettings));
            }
        }

        readonly VisitorQuestBalance balance;

        public VisitorQuestsManager()
        {
            // Balance values are read once here and used by all the random helpers below.
            balance = DataTables.instance.balanceData.Quests.VisitorQuests;

            // These subscriptions last until OnDestroy removes the same three handlers.
            StaticEvent<CharacterDeathEvent.Delegate, int>.Event += OnPersonDeathEvent;
            StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent;
            StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event += OnCharacterFinishingExerciseEvent;
        }

        public override void Start()
        {
            base.Start();

            GameStarted.AddListener(OnGameStarted);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            StaticEvent<CharacterDeathEvent.Delegate, int>.Event -= OnPersonDeathEvent;
            StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent;
            StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event -= OnCharacterFinishingExerciseEvent;
        }

        /// <summary>
        /// Uses the player's current level as the level access for generation.
        /// </summary>
        public VisitorQuestLogic NewVisitorQuest(VisitorQuestData visitorQuestData)
        {
            return GenerateRandomQuest(visitorQuestData, PlayerProfile.level);
        }

        /// <summary>
        /// Removing a quest always saves and refreshes the view, so expiry and manual removal
        /// behave the same way.
        /// </summary>
        public void RemoveQuest(VisitorQuestLogic quest)
        {
            base.RemoveQuest(quest);

            SaveRequested.Dispatch(SaveType.OnThisFrame);
            presenter?.ScheduleUpdateView();
        }

        /// <summary>
        /// Wired in as the quest's RemoveObjectives_Callback by InsertQuest. It empties the
        /// objectives but keeps the quest itself in the list.
        /// </summary>
        void OnRemoveObjectives(VisitorQuestLogic quest)
        {
            quest.Objectives.Clear();

            SaveRequested.Dispatch(SaveType.OnThisFrame);
            presenter?.ScheduleUpdateView();
        }

        /// <summary>
        /// Returns null when no quest belongs to that character id. If several match, Find returns
        /// the first one.
        /// </summary>
        public VisitorQuestLogic GetVisitorQuest(int characterId)
        {
            return quests.Find(quest => quest.VisitorId == characterId);
        }

        public int CountQuestWithSimpleExercises()
        {
            int generalCount = 0;
            foreach (var q in Quests)
            {
                if (q.IsSimpleExcercises) generalCount++;
            }

            return generalCount;
        }

        public bool AvailableQuestWith_SimpleExeOnSimpleEquip()
        {
            foreach (var q in Quests)
            {
                if (q.IsSimpleExcercises && q.IsSimpleEquipment) return true;
            }

            return false;
        }

        /// <summary>
        /// Counts equipment in the club (the visitors' room) in every listed state, so equipment that is still
        /// being assembled is left out of the count.
        /// </summary>
        int GetEquipNotAssemblingCount(int equipId)
        {
            var arr = new EquipmentState[] {
                EquipmentState.Broken,
                EquipmentState.Idle,
                EquipmentState.Locked,
                EquipmentState.Repairing,
                EquipmentState.ShopMode,
                EquipmentState.Waiting,
                EquipmentState.Working,
                EquipmentState.WorkPending
            };

            return EquipmentManager.GetEquipmentsCount(equipId, EstateType.Subtype.Training, RoomType.Club, null, arr);
        }

        int GetVisitorsCountWantingThisEquip(int equipId)
        {
            var count = Quests.Count(q => q.HasUncompletedExerciseOnEquipment(equipId));

            return count;
        }

        /// <summary>
        /// Equipment counts as relevant unless the visitors waiting for it outnumber the
        /// non-assembling units by more than one. Example: with 2 units, 3 waiting gives 3 &gt; 3,
        /// which is false, so it is relevant; 4 waiting gives 4 &gt; 3, so it is not.
        /// </summary>
        bool IsEquipmentRelevant(EstateType equip)
        {
            var assembledCount = GetEquipNotAssemblingCount(equip.id);
            var visitorsWaitingCount = GetVisitorsCountWantingThisEquip(equip.id);

            var result = visitorsWaitingCount > assembledCount + 1;

            return !result;
        }

        public VisitorQuestLogic GenerateRandomQuest(VisitorQuestData visitorQuestData, int levelAccess)
        {
            // True while at most two current quests have simple exercises. It is passed to
            // GetRandomExercise for each exercise objective.
            bool gotMaxSimpleExercises = CountQuestWithSimpleExercises() <= 2;
            // True when no current quest combines simple exercises with simple equipment. It is
            // passed to the equipment selector.
            bool availableOnSimpleEquip = !AvailableQuestWith_SimpleExeOnSimpleEquip();

            var modifiers = VisitorRewardModifierFactory.CreateListFor(visitorQuestData);
            var newQuest = new VisitorQuestLogic(visitorQuestData, modifiers);
            // Injection must happen before objectives are added or the quest is used, because the
            // quest gets its own dependencies through the binder.
            Binder.injector.Inject(newQuest);

            int randomObjectivesCount = RandomObjectivesCount(levelAccess);

            // The sportsman roll needs both the random chance and the minimum level. The stored
            // flag also needs the sport club room to be expanded at least once.
            bool becomeSportsman = UnityEngine.Random.value <= balance.sportsmanCreationChance && PlayerProfile.level >= balance.sportsmanCreationStartLevel;
            newQuest.ShouldBecomeSportsman = becomeSportsman && RoomManager.Get<SportClubRoom>().ExpandLevel > 0;

            // One equipment type is requested per objective. The loop below indexes this list by
            // objective number, so it must hold at least randomObjectivesCount entries wherever an
            // exercise objective is rolled.
            List<EstateType> uniqueTypes = LogicQuests
                .exerciseEquipSelector
                .GetRandomEquipment
                (
                    PlayerProfile.level,
                    availableOnSimpleEquip,
                    IsEquipmentRelevant,
                    randomObjectivesCount
                );

            for (int i = 0; i < randomObjectivesCount; i++)
            {

                var objectiveData = new VisitorQuestObjectiveData();

                // The integer Range excludes its upper bound, so rand runs from 1 to 99 and is
                // compared with the percent values in the balance table.
                var rand = UnityEngine.Random.Range(1, 100);

                if (levelAccess < balance.statsObjectiveFromLevel) rand = 1; // Это должно стоять до exerciseProbability, иначе exe не поставятся

                if (rand <= balance.exerciseProbability)
                {
                    objectiveData.type = VisitorQuestType.Exercise;

                    objectiveData.exercise = LogicQuests.exerciseEquipSelector.GetRandomExercise(PlayerProfile.level, uniqueTypes[i], gotMaxSimpleExercises);
                    objectiveData.iterationsGoal = RandomExerciseIterations(levelAccess);
                }
                else
                {
                    objectiveData.type = VisitorQuestType.Stats;
                    objectiveData.exerciseType = LogicQuests.exerciseEquipSelector.GetRandomExerciseType(PlayerProfile.level);

                    // Upper bound is exclusive. Example: at level 12, Ceiling(2.4) = 3, so the
                    // multiplier is 1 or 2. At level 5 or below the bounds are equal and Unity
                    // returns 1.
                    var iterationsMultiplier = UnityEngine.Random.Range(1, (int)Math.Ceiling(levelAccess * 0.2));

                    objectiveData.iterationsGoal = iterationsMultiplier * RandomExerciseTypeIterations(levelAccess);
                }

                newQuest.AddObjective(objectiveData);
            }

            // The log follows the raw roll, so it can print even when the room check above left
            // ShouldBecomeSportsman false.
            if (becomeSportsman)
            {
                Debug.LogFormat("Visitor {0} will became a sportsmen!", visitorQuestData.visitorId);
            }

            // The quest is inserted, saved and shown before being returned, so callers get a quest
            // that is already registered.
            InsertQuest(newQuest, 0);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            presenter?.ScheduleUpdateView();
            return newQuest;
        }

        /// <summary>
        /// Objectives are taken as given, with no random rolls and no sportsman roll, so
        /// ShouldBecomeSportsman keeps whatever the constructor set.
        /// </summary>
        public VisitorQuestLogic GeneratePredefinedQuest(VisitorQuestData visitorQuestData, List<VisitorQuestObjectiveData> objectives)
        {
            var modifiers = VisitorRewardModifierFactory.CreateListFor(visitorQuestData);
            var newQuest = new VisitorQuestLogic(visitorQuestData, modifiers);
            Binder.injector.Inject(newQuest);

            foreach (var objectiveData in objectives)
            {
                newQuest.AddObjective(objectiveData);
            }

            InsertQuest(newQuest, 0);

            presenter?.ScheduleUpdateView();

            return newQuest;
        }

        /// <summary>
        /// Progress counts only for visitors that already carry a quest. The equipment's upgrade
        /// level is passed along with the finished exercise.
        /// </summary>
        void OnCharacterFinishingExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if (person is PersonVisitor pVisitor)
            {
                var visitorQuest = pVisitor.visitorQuest;
                if (visitorQuest != null)
                    visitorQuest.CompleteStep(exercise, equipment.upgradeLevel);
            }
        }

        /// <summary>
        /// Below or at max_1_objectiveToLevel the count is fixed at 1. Otherwise the two thresholds
        /// act as cumulative percent bands. Example: thresholds of 50 and 30 give 1 for rand up to
        /// 50, 2 for 51 to 80 and 3 above that, and the result is then capped at 2 up to
        /// max_2_objectivesToLevel.
        /// </summary>
        int RandomObjectivesCount(int levelAccess)
        {
            if (levelAccess <= balance.max_1_objectiveToLevel)
                return 1;

            int rand = UnityEngine.Random.Range(1, 100);
            int result = 1;

            if (rand <= balance.objectiveCountPercentThreshold_1)
                result = 1;
            else if (rand <= balance.objectiveCountPercentThreshold_1 + balance.objectiveCountPercentThreshold_2)
                result = 2;
            else
                result = 3;

            if (levelAccess <= balance.max_2_objectivesToLevel)
                result = Mathf.Min(result, 2);

            return result;
        }

        /// <summary>
        /// Level 1 always needs a single iteration. Any other level uses the same tiers as exercise
        /// objectives.
        /// </summary>
        int RandomExerciseTypeIterations(int levelAccess)
        {
            if (levelAccess == 1)
                return 1;
            else
                return RandomExerciseIterations(levelAccess);
        }

        /// <summary>
        /// The maximum rises by level band: 1 below level 8, then 2, 3, 4 and 5, and 6 from level
        /// 31 up. Range(1, max + 1) then returns a value from 1 to max. Example: level 20 gives a
        /// maximum of 4, so the goal is 1 to 4.
        /// </summary>
        int RandomExerciseIterations(int levelAccess)
        {
            int maxIterationsCount = 1;

            if (levelAccess >= 8 && levelAccess <= 11)
                maxIterationsCount = 2;
            else if (levelAccess >= 12 && levelAccess <= 18)
                maxIterationsCount = 3;
            else if (levelAccess >= 19 && levelAccess <= 24)
                maxIterationsCount = 4;
            else if (levelAccess >= 25 && levelAccess <= 30)
                maxIterationsCount = 5;
            else if (levelAccess >= 31)
                maxIterationsCount = 6;

            int rand = UnityEngine.Random.Range(1, maxIterationsCount + 1);

            return rand;
        }


        void OnCharacterEnteredRoomEvent(Person person)
        {
            presenter.ScheduleUpdateView();
        }

        void OnPersonDeathEvent(int id)
        {
            presenter.ScheduleUpdateView();
        }

        /// <summary>
        /// Expired quests go through RemoveQuest, which saves and refreshes the view.
        /// </summary>
        protected override void OnQuestTimeRunOut(BaseQuestLogic<VisitorQuestLogic, VisitorQuestData> quest)
        {
            if (quest is VisitorQuestLogic visitorQuestLogic)
                RemoveQuest(visitorQuestLogic);
        }

        /// <summary>
        /// The analytics event reports the base and bonus-max amounts for coins and experience, not
        /// the amounts actually paid at claim time.
        /// </summary>
        protected override void OnQuestCompleted(BaseQuestLogic<VisitorQuestLogic, VisitorQuestData> quest)
        {
            base.OnQuestCompleted(quest);

            Debug.Log(">>> VisitorQuestsManager.OnQuestCompleted");

            presenter.ScheduleUpdateView();

            // analytics

            var rewards = quest.Reward;
            // A direct cast, unlike the pattern checks used elsewhere, so quest must be a
            // VisitorQuestLogic here.
            var vquest = (VisitorQuestLogic)quest;

            Analytics.GameEvent("VisitorQuestComplete",
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Reward Coins amount", rewards.coins.BaseReward),
                new GameEventParam("Reward Coins amount bonus", rewards.coins.BonusMaxReward),
                new GameEventParam("Reward XP amount", rewards.experience.baseReward),
                new GameEventParam("Reward XP amount bonus", rewards.experience.bonusMaxReward),
                new GameEventParam("Reward Sportsmen", vquest.ShouldBecomeSportsman ? "yes" : "no"));

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
        /// <summary>
        /// Claiming turns the quest's rewards into reward objects, lets the visitor leave, and pays
        /// out. The base claim handling and the save run even if quest is not a VisitorQuestLogic.
        /// </summary>
        protected override void OnQuestClaimed(BaseQuestLogic<VisitorQuestLogic, VisitorQuestData> quest)
        {
            if (quest is VisitorQuestLogic visitorQuestLogic)
            {
                var person = PersonManager.GetPerson(visitorQuestLogic.VisitorId);
                var rewards = quest.Reward;
                var visitoRewards = new List<Reward>();

                // Only currency items are converted here. Each uses its computed total, and coins
                // are dropped for visitors that become sportsmen.
                foreach (var reward in rewards.RewardItems.OfType<CurrencyQuestRewardItem>())
                {
                    if (visitorQuestLogic.ShouldBecomeSportsman && reward.BaseReward.Type == CurrencyType.Coins)
                    {
                        // Не добавляем монетки за задание персонажа, если он был квачек и стал спортсменом
                        continue;
                    }

                    visitoRewards.Add(new CurrencyReward(reward.CalculateTotalReward(), new SpendingInfo("ClientQuest", "ClientQuest"), false));
                }

                // Experience pays the base plus the full bonus maximum. Nothing is added when the
                // sum is zero or less.
                var totalExpReward = rewards.experience.baseReward + rewards.experience.bonusMaxReward;
                if (totalExpReward > 0)
                {
                    visitoRewards.Add(new ExpReward(totalExpReward));
                }

                // The claimed request is sent while the person is still present, before Quit is
                // called.
                StaticEvent<VisitorQuestClaimedRequest.Delegate, Person>.Send(person);
                person.Quit();

                StaticEvent<Achievements.TrainVisitor.Delegate>.Send();

                Sound.instance.Claim(1f);

                if (visitoRewards.Any())
                {
                    // GiveRewards is skipped when both coins and experience came to nothing, so an
                    // empty array is never passed.
                    Rewarder.GiveRewards(visitoRewards.ToArray());
                }
            }

            base.OnQuestClaimed(quest);

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        /// <summary>
        /// The index argument is ignored: every quest goes to position 0. The callback is set here
        /// so that generated, predefined and restored quests all clear objectives through
        /// OnRemoveObjectives.
        /// </summary>
        protected override void InsertQuest(VisitorQuestLogic quest, int index = 0)
        {
            base.InsertQuest(quest, 0);

            quest.RemoveObjectives_Callback = OnRemoveObjectives;
        }

        #region IPersistent___________from Persistence

        void IPersistent.InitDefaultData()
        {
        }

        /// <summary>
        /// Objectives are stored flat and linked to quests by visitorId, so quests that share an id
        /// each receive every objective with that id. Once all quests are built, objective entries
        /// with no matching quest are pruned from the model. When questsData is null it is replaced
        /// with an empty list. The method returns true in every case.
        /// </summary>
        bool IPersistent<VisitorQuestsSaveModel>.Deserialize(VisitorQuestsSaveModel persistentData)
        {
            if (persistentData.questsData != null)
            {
                foreach (var questData in persistentData.questsData)
                {
                    // This only logs the case; the quest is still rebuilt below.
                    if (questData.visitorId == -1 && questData.timer == null)
                    {
                        Debug.LogError("VisitorQuestManager.IPersistent.Deserialize visitorId == -1 && timer == null");
                    }

                    var objectivesForQuest = persistentData.questsObjectiveData
                        .Where(objective => objective.visitorId == questData.visitorId)
                        .Select(objective => objective.data);

                    // Materialised before the constructor call, so the Where filter runs once per
                    // quest.
                    var objectivesForQuestArray = objectivesForQuest.ToArray();

                    var modifiers = VisitorRewardModifierFactory.CreateListFor(questData);

                    var newQuest = new VisitorQuestLogic(questData, objectivesForQuestArray, modifiers);
                    Binder.injector.Inject(newQuest);

                    InsertQuest(newQuest, 0);
                }

                persistentData.questsObjectiveData.RemoveAll(qo => persistentData.questsData.All(q => q.visitorId != qo.visitorId));
            }
            else
            {
                persistentData.questsData = new List<VisitorQuestData>();
            }

            return true;
        }

        /// <summary>
        /// Each objective is written with its quest's visitorId as the key that Deserialize uses to
        /// regroup them.
        /// </summary>
        VisitorQuestsSaveModel IPersistent<VisitorQuestsSaveModel>.Serialize()
        {
            var model = new VisitorQuestsSaveModel
            {
                questsData = new List<VisitorQuestData>(),
                questsObjectiveData = new List<VisitorQuestsSaveModel.VisitorQuestObjectiveDataWrapper>()
            };

            foreach (var quest in Quests)
            {
                var questData = quest.Serialize();
                model.questsData.Add(questData);

                foreach (var objective in quest.Objectives)
                {
                    model.questsObjectiveData.Add(new VisitorQuestsSaveModel.VisitorQuestObjectiveDataWrapper(questData.visitorId, objective.GetData()));
                }
            }

            return model;
        }

        void IPersistent.OnPreLoad()
        {
        }

        /// <summary>
        /// A failed load drops any quests that were partly restored, so a failed load starts with
        /// an empty list.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (success == false)
            {
                quests.Clear();
            }
            else
            {

            }
        }

        /// <summary>
        /// Each quest gets the time spent offline and the load time so it can update its own state,
        /// for example its timers, before the view is refreshed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (var quest in quests)
            {
                quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }

            presenter.ScheduleUpdateView();
        }

        void IPersistent.OnLoadSkipped()
        {
            presenter.ScheduleUpdateView();
        }

        /// <summary>
        /// The initial-save flag is not used. Every game start refreshes the view.
        /// </summary>
        void OnGameStarted(bool isInitialSave)
        {
            presenter.ScheduleUpdateView();
        }

        #endregion
    }
}
