using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Achievements.Facade;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI.Windows.Quests;
using GalraLio.Utils;
using GalraLio.MyGym.View.UI;
using Xunit;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// Visitors, quests and rewards, played in the running game.
    /// </summary>
    [Collection("Game")]
    public class QuestsTests
    {
        private readonly GameFixture game;

        public QuestsTests(GameFixture game)
        {
            this.game = game;
        }

        private int Coins => game.Get<IWallet>().GetAmountOf(CurrencyType.Coins);

        private int Bucks => game.Get<IWallet>().GetAmountOf(CurrencyType.FitBucks);

        /// <summary>A tap on a button of a generic view.</summary>
        private static void Tap(GalraLio.MyGym.View.UI.Base.UIGenericView view, string button)
        {
            view.GetComponent<UnityEngine.UI.Button>(button).onClick.Invoke();
        }

        /// <summary>Experience up to the next level, as quests pay it.</summary>
        private void LevelUp()
        {
            var profile = game.Get<IPlayerProfileManager>();
            int level = profile.level;
            for (int i = 0; i < 1000 && profile.level == level; i++)
                profile.AddExperience(10);
            Assert.Equal(level + 1, profile.level);
        }

        /// <summary>
        /// A daily quest to play (not the backpack, not claimed): on a first session they come
        /// with the levels; once all are claimed, a claimed one's cooldown is skipped for a new one.
        /// </summary>
        private GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest OpenDailyQuest()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var manager = game.Get<LogicQuests>().DailyQuests;
            while (manager.Quests.Count(q => q.DailyQuestType != DailyQuestType.BackPack) == 0)
            {
                LevelUp();
                gui.levelUp.Hide();
            }
            var open = manager.Quests.FirstOrDefault(q => !q.Claimed && q.DailyQuestType != DailyQuestType.BackPack);
            return open ?? SkipCooldown(manager.Quests.First(q => q.DailyQuestType != DailyQuestType.BackPack));
        }

        /// <summary>The cooldown of a claimed daily quest skipped from its panel; returns the quest that replaces it.</summary>
        private GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest SkipCooldown(GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest quest)
        {
            var manager = game.Get<LogicQuests>().DailyQuests;
            int index = manager.Quests.IndexOf(quest);
            var panel = new DailyQuestViewModel(quest);
            Assert.True(panel.IsInCooldown);
            GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest replacement = null;
            game.Get<DailyQuestReplaced>().AddOnce((old, next) => replacement = next);
            game.Get<IWallet>().Add(100.Of<FitBucks>());
            int bucks = Bucks;
            int cost = panel.SkipAvailable ? panel.SkipCost : 0;
            panel.TrySkip();
            game.Frames(10);
            Assert.Equal(bucks - cost, Bucks);
            Assert.NotNull(replacement);
            Assert.Same(replacement, manager.Quests[index]);
            Assert.DoesNotContain(quest, manager.Quests);
            return replacement;
        }

        // XP → LevelUpSignal → ShowLevelUpWindowComand shows the window; closing it pays
        // the new level's reward.
        [Fact]
        public void LevelUpShowsTheWindowAndClosingItPaysTheLevelReward()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            int coins = Coins;

            LevelUp();
            game.Frames(2);
            Assert.True(gui.levelUp.isVisible);
            int reward = game.Get<ILogicPlayerProfile>().levelUpReward.value;
            Assert.True(reward > 0);
            Assert.Equal(coins, Coins);

            gui.levelUp.Hide();
            game.Frames(2);
            Assert.Equal(coins + reward, Coins);
        }

        // The level-up window offers its video; watched to its end (a later frame),
        // it pays the level's reward doubled and closes the window.
        [Fact]
        public void LevelUpRewardIsDoubledForARewardedVideoWatched()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            int coins = Coins;
            LevelUp();
            game.Frames(2);
            int reward = game.Get<ILogicPlayerProfile>().levelUpReward.value;
            Assert.True(gui.levelUp.genericView.GetActive("btnVideo"));

            Tap(gui.levelUp.genericView, "btnVideo");
            Assert.True(gui.levelUp.isVisible);
            game.Frames(2);
            Assert.False(gui.levelUp.isVisible);
            Assert.Equal(coins + 2 * reward, Coins);
        }

        // A tap on today's item of the daily bonus calendar credits its reward once.
        [Fact]
        public void DailyBonusTapOnTodayCreditsTheRewardOnce()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var presenter = UnityEngine.Object.FindObjectOfType<PresentationQuests>();
            var logic = game.Get<LogicQuests>().DailyBonus;
            // A first session builds the calendar at the first level-up.
            if (logic.items?[0] == null)
            {
                LevelUp();
                gui.levelUp.Hide();
            }
            int day = logic.currentDay;
            var reward = logic.items[day].data.reward;
            Assert.True(reward.value > 0 || reward.resources.Count > 0);

            presenter.dailyBonus.UpdateView();
            int coins = Coins;
            int bucks = game.Get<IWallet>().GetAmountOf(CurrencyType.FitBucks);
            presenter.dailyBonus.OnItemClick(gui.dailyBonus.items[day]);
            game.Frames(2);
            Assert.True(logic.items[day].data.claimed);
            Assert.True(logic.accepedByUser);
            int gained = Coins - coins + game.Get<IWallet>().GetAmountOf(CurrencyType.FitBucks) - bucks;
            Assert.True(gained > 0 || reward.resources.Count > 0);

            // A second tap on the same day pays nothing.
            coins = Coins;
            presenter.dailyBonus.OnItemClick(gui.dailyBonus.items[day]);
            Assert.Equal(coins, Coins);

            // The calendar is built once, at the level-up that opens it: a later level-up, as the
            // profile announces it (LevelUpEvent; the player's level is left for the other tests),
            // keeps it, with today's claim.
            var items = logic.items;
            StaticEvent<GalraLio.MyGym.Logic.PlayerProfile.Events.LevelUpEvent.Delegate, int>.Send(game.Get<IPlayerProfileManager>().level);
            Assert.Same(items, logic.items);
            Assert.Equal(day, logic.currentDay);
            Assert.True(logic.items[day].data.claimed);
        }

        // The HQ view's claim button on a completed task pays its bucks; claiming the
        // rank's last task raises the rank, and the rank-up window's claim pays the rank reward.
        [Fact]
        public void RankTaskClaimPaysBucksAndTheLastClaimRaisesTheRank()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var logic = game.Get<LogicRankAchievements>();
            int rank = logic.currentRank;
            // Equipment placed as a purchase places it (out of the other tests' way), and what the
            // game reports when a visitor has been trained.
            var equipment = (EquipmentManagerBase)game.Get<IEquipmentManager>();
            var training = GalraLio.MyGym.Data.DataTables.instance.estateTypes.Values.First(e => e.itemType == EstateType.Subtype.Training);
            for (int i = 0; i < 10 && logic.tasks.Any(t => t.type == GalraLio.MyGym.Data.RankAchievement.RankAchievementType.BuyEquipTotal && !t.completed); i++)
                equipment.CreateEquipment(training.id, new EquipmentPlacement(100 + 2 * i, 100, 0));
            for (int i = 0; i < 10; i++)
                StaticEvent<TrainVisitor.Delegate>.Send();
            while (logic.tasks.Any(t => !t.completed))
            {
                LevelUp();
                gui.levelUp.Hide();
            }

            gui.rankAchievements.Show();
            game.Frames(2);
            var items = gui.rankAchievements.list.items;
            Assert.Equal(logic.tasks.Count, items.Count);
            for (int i = 0; i < logic.tasks.Count; i++)
            {
                var task = logic.tasks[i];
                int bucks = Bucks;
                bool last = i == logic.tasks.Count - 1;
                Tap(items[i].genericView, "btnClaim");
                game.Frames(2);
                if (last) break;
                Assert.True(task.claimed);
                Assert.Equal(bucks + task.reward, Bucks);
            }
            Assert.Equal(rank + 1, logic.currentRank);
            Assert.True(gui.rankLvlUp.isVisible);

            int before = Bucks;
            Tap(gui.rankLvlUp.genericView, "btnClaim");
            game.Frames(2);
            Assert.Equal(before + GalraLio.MyGym.Data.DataTables.instance.rankReward[logic.currentRank].reward, Bucks);
            Assert.False(gui.rankLvlUp.isVisible);
            gui.rankAchievements.Hide();
        }

        // A daily quest done while the daily quests window is open shows as done in it;
        // the panel's tap claims its reward; the skip of the cooldown that follows (bucks) brings
        // a new quest in its place.
        [Fact]
        public void DailyQuestClaimPaysAndSkippingTheCooldownReplacesTheQuest()
        {
            var quest = OpenDailyQuest();
            game.Get<WindowRequestSignal>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.DailyQuests());
            game.Frames(15);
            var panels = UnityEngine.Object.FindObjectOfType<DailyQuestsWindowViewModel>().DailyQuests.OfType<DailyQuestViewModel>().ToList();
            var ready = panels.Where(p => p.IsReadyToClaim).ToList();
            quest.CompleteSteps(quest.IterationsGoal - quest.IterationsDone);

            var panel = panels.Single(p => p.IsReadyToClaim && !ready.Contains(p));
            game.Get<WindowHideRequest>().Dispatch();
            // The panel's flip runs its callback halfway, as the view's animation does.
            panel.Flip += halfway => halfway();
            int coins = Coins;
            int reward = quest.Reward.RewardItems.OfType<CurrencyQuestRewardItem>()
                .Where(r => r.BaseReward.Type == CurrencyType.Coins).Sum(r => r.CalculateTotalReward().Amount);
            panel.OnTap();
            game.Frames(2);
            Assert.True(quest.Claimed);
            Assert.Equal(coins + reward, Coins);
            Assert.True(panel.IsInCooldown);

            SkipCooldown(quest);
        }

        // The backpack fills with the other daily quests' claims; its claim puts its
        // resources into storage.
        [Fact]
        public void BackpackFillsWithDailyClaimsAndItsClaimStoresItsResources()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var manager = game.Get<LogicQuests>().DailyQuests;
            while (!manager.Quests.Any(q => q.DailyQuestType == DailyQuestType.BackPack))
            {
                LevelUp();
                gui.levelUp.Hide();
            }
            var backpack = manager.Quests.First(q => q.DailyQuestType == DailyQuestType.BackPack);
            var resources = backpack.Reward.RewardItems.OfType<ResourceQuestRewardItem>().ToList();
            Assert.NotEmpty(resources);

            for (int i = 0; i < 100 && !backpack.Completed; i++)
            {
                int done = backpack.IterationsDone;
                var quest = OpenDailyQuest();
                quest.CompleteSteps(quest.IterationsGoal - quest.IterationsDone);
                new DailyQuestViewModel(quest).OnTap();
                Assert.Equal(done + 1, backpack.IterationsDone);
            }
            Assert.True(backpack.Completed);

            var storage = game.Get<IStorage>();
            var before = resources.Select(r => storage.GetResourcesCount(r.resource)).ToList();
            var panel = new DailyQuestViewModel(backpack);
            Assert.True(panel.IsReadyToClaim);
            panel.OnTap();
            game.Frames(2);
            Assert.True(backpack.Claimed);
            for (int i = 0; i < resources.Count; i++)
                Assert.Equal(before[i] + resources.Where(r => r.resource == resources[i].resource).Sum(r => r.baseReward), storage.GetResourcesCount(resources[i].resource));
        }

        // Rules: a daily bonus row pays what its "reward" column names, between its counts; only
        // today's unclaimed day of the calendar pays.
        [Fact]
        public void DailyBonusRowsPayTheirColumnsRewardAndOnlyTodayPays()
        {
            foreach (var row in GalraLio.MyGym.Data.DataTables.instance.dailyBonusRewards)
            {
                var cost = row.reward;
                var expected = row._reward == "Coins" ? GalraLio.MyGym.Data.Cost.CostType.CoinsOnly
                    : row._reward == "Bucks" ? GalraLio.MyGym.Data.Cost.CostType.BucksOnly
                    : GalraLio.MyGym.Data.Cost.CostType.ResourcesOnly;
                Assert.Equal(expected, cost.type);
                int amount = cost.type == GalraLio.MyGym.Data.Cost.CostType.ResourcesOnly ? cost.resources.Values.Sum() : cost.value;
                Assert.InRange(amount, row.countMin, row.countMax);
            }

            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var presenter = UnityEngine.Object.FindObjectOfType<PresentationQuests>();
            var logic = game.Get<LogicQuests>().DailyBonus;
            if (logic.items?[0] == null)
            {
                LevelUp();
                gui.levelUp.Hide();
            }
            presenter.dailyBonus.UpdateView();
            int other = (logic.currentDay + 1) % logic.items.Length;
            int coins = Coins, bucks = Bucks;
            presenter.dailyBonus.OnItemClick(gui.dailyBonus.items[other]);
            Assert.False(logic.items[other].data.claimed);
            Assert.Equal(coins, Coins);
            Assert.Equal(bucks, Bucks);
        }

        // Rule: a cooldown skip that costs more bucks than the player has spends nothing and
        // keeps the quest waiting.
        [Fact]
        public void CooldownSkipWithoutTheBucksKeepsTheQuest()
        {
            var manager = game.Get<LogicQuests>().DailyQuests;
            var quest = OpenDailyQuest();
            quest.CompleteSteps(quest.IterationsGoal - quest.IterationsDone);
            var panel = new DailyQuestViewModel(quest);
            panel.Flip += halfway => halfway();
            panel.OnTap();
            Assert.True(panel.IsInCooldown);
            Assert.True(panel.SkipAvailable);

            var wallet = game.Get<IWallet>();
            wallet.Spend(Bucks.Of<FitBucks>());
            wallet.Add((panel.SkipCost - 1).Of<FitBucks>());
            float left = quest.TimeLeft;
            panel.TrySkip();
            game.Frames(10);
            Assert.Equal(panel.SkipCost - 1, Bucks);
            Assert.Contains(quest, manager.Quests);
            Assert.True(quest.TimeLeft > left - 5);
        }

        // Rule: quests are saved with their exercise and equipment as the tables' ids, and read
        // back as the same table rows.
        [Fact]
        public void SavedQuestsKeepTheirExerciseAndEquipmentAsTableRows()
        {
            var tables = GalraLio.MyGym.Data.DataTables.instance;
            var exercise = tables.exercises.Values.First(e => e.equipment != null);
            var data = new DailyQuestData { dailyQuestType = DailyQuestType.Exercise, exercise = exercise, equipment = exercise.equipment, iterationsGoal = 3 };
            var model = new GalraLio.MyGym.Logic.Core.Saves.Data.SaveModel(
                new GalraLio.MyGym.Logic.Core.Saves.Data.SerializationHeader(System.DateTime.UtcNow),
                new System.Collections.Generic.List<GalraLio.MyGym.Logic.Core.Saves.Data.Components.IComponentSave>
                {
                    new GalraLio.MyGym.Logic.Core.Saves.Data.Components.DailyQuestsSaveModel { questsData = { data } },
                });

            var parser = new GalraLio.MyGym.Logic.Core.Saves.Parsers.SaveParser();
            var json = parser.ToJson(model);
            var saved = json.SelectTokens("$..questsData[0]").Single();
            Assert.Equal(exercise.id, (int)saved["exercise"]);
            Assert.Equal(exercise.equipment.id, (int)saved["equipment"]);

            var read = parser.FromJson(json).Components.OfType<GalraLio.MyGym.Logic.Core.Saves.Data.Components.DailyQuestsSaveModel>().Single().questsData.Single();
            Assert.Same(exercise, read.exercise);
            Assert.Same(exercise.equipment, read.equipment);
            Assert.Equal(3, read.iterationsGoal);
        }

        // Rules of a visitor's quest: each exercise done counts on its objective until all are
        // done, which pays coins and XP; a kicked visitor's quest waits a minute before a new
        // visitor comes, and that wait can be skipped for bucks.
        [Fact]
        public void VisitorQuestCompletesWithItsExercisesAndAKickedVisitorsWaitIsSkippedForBucks()
        {
            var quests = game.Get<LogicQuests>().visitorQuests;
            var profile = game.Get<IPlayerProfileManager>();
            var quest = quests.GenerateRandomQuest(new GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestData(900), profile.level);
            Assert.NotEmpty(quest.Objectives);
            Assert.False(quest.Completed);
            for (int i = 0; i < 100 && !quest.Completed; i++)
            {
                var objective = quest.Objectives.First(o => !o.Completed);
                var exercise = objective.Exercise ?? GalraLio.MyGym.Data.DataTables.instance.exercises.Values.First(e => e.equipment != null && quest.CanUseEquipment(e.equipment, e.tier));
                quest.CompleteStep(exercise, 0);
            }
            Assert.True(quest.Completed);
            Assert.True(quest.Reward.coins.BaseReward.Amount > 0);
            Assert.True(quest.Reward.experience.baseReward > 0);

            var kicked = quests.GenerateRandomQuest(new GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestData(901), profile.level);
            kicked.OnVisitorKick();
            Assert.Empty(kicked.Objectives);
            Assert.InRange(kicked.TimeLeft, 59, 60.01);
            Assert.Contains(kicked, quests.Quests);

            game.Get<IWallet>().Add(100.Of<FitBucks>());
            int bucks = Bucks;
            int cost = kicked.SkipCost.FitBucks().Amount;
            Assert.True(cost > 0);
            var skipped = kicked.TrySkipAsync();
            game.Frames(5);
            Assert.Equal(GalraLio.MyGym.Logic.Common.SkipLogic.SkipResult.Skipped, skipped.Result);
            Assert.Equal(bucks - cost, Bucks);
            Assert.DoesNotContain(kicked, quests.Quests);
            quests.RemoveQuest(quest);
        }

        // Rule of a new visitor's quest: a machine kind stays on offer while the visitors wanting
        // it are at most one more than the gym's machines of it (VisitorQuestsManager's relevance):
        // with two treadmills in the gym and two visitors wanting one, a third may ask for it.
        [Fact]
        public void ANewVisitorMayAskForAMachineTheGymHasMoreOf()
        {
            var quests = game.Get<LogicQuests>().visitorQuests;
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            if (game.Get<IPlayerProfileManager>().level < 2)
            {
                LevelUp();
                gui.levelUp.Hide();
            }
            var kinds = GalraLio.MyGym.Data.DataTables.instance.estateTypes.Values
                .Where(e => e.itemType == EstateType.Subtype.Equipment && e.exercisesIds.Length > 0).ToList();
            var treadmill = kinds.OrderBy(e => e.levelRequirement).First();
            var equipment = (EquipmentManagerBase)game.Get<IEquipmentManager>();
            for (int i = 0; i < 2; i++)
            {
                game.Get<IWallet>().Add(100.Of<FitBucks>());
                int machine = equipment.CreateEquipment(treadmill.id, new EquipmentPlacement(140 + 2 * i, 120, 0));
                equipment.Equipments[machine].Skippable.TrySkipAsync(null);
                game.Frames(2);
                Assert.Equal(GalraLio.MyGym.Data.Estate.EquipmentState.Idle, equipment.Equipments[machine].state);
            }

            // Two visitors want the treadmill, which is offered; the other kinds are wanted by
            // two more visitors than the gym has of them, so they are not.
            var added = new System.Collections.Generic.List<GalraLio.MyGym.Logic.Quests.Visitor.VisitorQuestLogic>();
            int visitor = 960;
            foreach (var kind in kinds)
                while (quests.Quests.Count(q => q.HasUncompletedExerciseOnEquipment(kind.id)) < (kind == treadmill ? 2
                    : equipment.GetEquipmentsCount(kind.id, EstateType.Subtype.Training, RoomType.Club, null) + 2))
                    added.Add(quests.GeneratePredefinedQuest(new GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestData(visitor++),
                        new System.Collections.Generic.List<GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestObjectiveData>
                        {
                            new GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestObjectiveData
                            {
                                type = GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestType.Exercise,
                                exercise = kind.exercises[0],
                                iterationsGoal = 1
                            }
                        }));
            try
            {
                int before = game.Output.Length;
                var quest = quests.GenerateRandomQuest(new GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestData(visitor), 1);
                added.Add(quest);
                Assert.DoesNotContain("RandomEquip : filteredEquip.Count (0)", game.Output.Substring(before));
                Assert.Equal(treadmill.id, quest.Objectives.First().Exercise.equipment.id);
            }
            finally
            {
                foreach (var quest in added)
                    quests.RemoveQuest(quest);
            }
        }

        // The HUD skip panel's skip of a person's exercise (bucks) → ExerciseSkipRequested
        // → SkipExerciseCommand leaves two seconds of it. The person is made from saved data, as
        // the person manager loads one.
        [Fact]
        public void SkippingAPersonsExerciseForBucksLeavesTwoSecondsOfIt()
        {
            var tables = GalraLio.MyGym.Data.DataTables.instance;
            var exercise = tables.exercises.Values.First(e => e.equipment != null && e.interruptType == GalraLio.MyGym.Data.Exercise.InterruptType.ForBucks);
            var equipmentManager = (EquipmentManagerBase)game.Get<IEquipmentManager>();
            int equipmentId = equipmentManager.CreateEquipment(exercise.equipment.id, new EquipmentPlacement(130, 100, 0));
            var data = new GalraLio.MyGym.Data.Person.PersonVisitorData(950, 100, RoomType.Club, new GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestData(950))
            {
                state = GalraLio.MyGym.Data.Person.PersonState.Workout,
                workoutEquipmentId = equipmentId,
                workoutExercise = exercise,
                exerciseTotalTime = 600,
                exerciseEndTime = System.DateTime.UtcNow.AddSeconds(600),
            };
            var person = GalraLio.MyGym.Logic.Persons.Person.InstantiateFromData(data);
            game.Get<strange.extensions.injector.api.IInjectionBinder>().injector.Inject(person);

            game.Get<IWallet>().Add(100.Of<FitBucks>());
            int bucks = Bucks;
            int cost = person.SkipCost.FitBucks().Amount;
            Assert.True(cost > 0);
            var skip = person.TrySkipAsync(null);
            game.Frames(2);
            Assert.Equal(GalraLio.MyGym.Logic.Common.SkipLogic.SkipResult.Skipped, skip.Result);
            Assert.Equal(bucks - cost, Bucks);
            Assert.InRange(person.TimeLeft, 0, 2);
            Assert.InRange(person.exerciseTotalTime, 1, 10);
        }
    
        /// <summary>A person of type T spawned into the room as its queue job spawns one, come in with its character.</summary>
        private T Spawned<T>(RoomType room) where T : GalraLio.MyGym.Logic.Persons.Person
        {
            var persons = (GalraLio.MyGym.Logic.Persons.IPersonManager)game.Get<GalraLio.MyGym.Logic.Persons.Facade.ILogicPersonManager>();
            var before = persons.persons.Keys.ToList();
            game.Get<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().Get(room).Spawn(GalraLio.MyGym.Logic.Persons.Person.EntranceMode.ImmediateEntranceFast);
            var person = persons.persons.Values.OfType<T>().Single(v => !before.Contains(v.id));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<PresentationCharacterManagerGame>().GetCharacterActorBy(person.id));
            return person;
        }

        /// <summary>
        /// A visitor who has come into the gym and stands with a new quest: spawned as the gym's
        /// queue job spawns one when the gym has room (the job itself, started by the first
        /// tutorial's step, would go on spawning into the other tests).
        /// </summary>
        private GalraLio.MyGym.Logic.Persons.PersonVisitor ArrivedVisitor()
        {
            var visitor = Spawned<GalraLio.MyGym.Logic.Persons.PersonVisitor>(RoomType.Club);
            for (int i = 0; i < 600 && visitor.state != GalraLio.MyGym.Data.Person.PersonState.Idle; i++) game.Frames(1);
            Assert.Equal(GalraLio.MyGym.Data.Person.PersonState.Idle, visitor.state);
            Assert.False(visitor.visitorQuest.Completed);
            return visitor;
        }

        // A visitor comes in with its character; the player selects it (the character
        // presenter) and sends it to machines that fit its objectives (the exercise selector's
        // request to the equipment manager; each machine's assembly and exercise are skipped for
        // bucks); its quest completes, its panel offers the claim, and the presenter's claim pays
        // the quest's coins and experience.
        [Fact]
        public void VisitorTrainedOnItsObjectivesIsClaimedThroughThePresenterForCoinsAndExperience()
        {
            var presenter = UnityEngine.Object.FindObjectOfType<PresentationCharacterManagerGame>();
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var equipment = (EquipmentManagerBase)game.Get<IEquipmentManager>();
            var visitor = ArrivedVisitor();
            var quest = visitor.visitorQuest;
            game.Get<IWallet>().Add(1000.Of<FitBucks>());

            for (int step = 0; step < 20 && !quest.Completed; step++)
            {
                Assert.True(presenter.SelectCharacter(visitor.id));
                Assert.Equal(visitor.id, game.Get<GalraLio.MyGym.Logic.Persons.Facade.ILogicPersonManager>().selectedCharacterId);
                var objective = quest.Objectives.First(o => !o.Completed);
                var estate = GalraLio.MyGym.Data.DataTables.instance.estateTypes.Values.First(e => objective.CanUseEquipment(e));
                int tier = objective.Exercise != null ? System.Array.IndexOf(estate.exercisesIds, objective.Exercise.id) : 0;
                int machine = equipment.CreateEquipment(estate.id, new EquipmentPlacement(2 + 2 * step, 6, 0));
                equipment.Equipments[machine].Skippable.TrySkipAsync(null);
                game.Frames(2);
                int done = objective.IterationsDone;
                Assert.True(equipment.UseEquipmentRequest(machine, visitor.id, tier));
                for (int i = 0; i < 600 && visitor.state != GalraLio.MyGym.Data.Person.PersonState.Workout; i++) game.Frames(1);
                visitor.TrySkipAsync(null);
                for (int i = 0; i < 300 && visitor.state != GalraLio.MyGym.Data.Person.PersonState.ExerciseComplete; i++) game.Frames(1);
                Assert.Equal(done + 1, objective.IterationsDone);
            }
            Assert.True(quest.Completed);

            Assert.True(presenter.SelectCharacter(visitor.id));
            game.Frames(2);
            Assert.True(gui.hud.personPanel.visitor.genericView.GetActive("btnClaim"));
            // Deselected, the visitor's panel closes; selected again, it opens.
            presenter.DeselectCharacter(visitor.id);
            game.Frames(2);
            Assert.False(gui.hud.personPanel.visitor.gameObject.activeSelf);
            Assert.True(presenter.SelectCharacter(visitor.id));
            game.Frames(2);
            Assert.True(gui.hud.personPanel.visitor.gameObject.activeSelf);
            var profile = game.Get<ILogicPlayerProfile>();
            int level = profile.level, experience = profile.experience, coins = Coins;
            int coinsReward = quest.Reward.coins.CalculateTotalReward().Amount, experienceReward = quest.Reward.experience.baseReward;
            Assert.True(coinsReward > 0 && experienceReward > 0);

            presenter.ClaimQuest(visitor.id);
            game.Frames(2);
            Assert.True(quest.Claimed);
            Assert.Equal(coins + coinsReward, Coins);
            if (profile.level == level) Assert.Equal(experience + experienceReward, profile.experience);
            else gui.levelUp.Hide();

            // The visitor leaves the gym (or, chosen to, stays on as a sportsman).
            var persons = (GalraLio.MyGym.Logic.Persons.IPersonManager)game.Get<GalraLio.MyGym.Logic.Persons.Facade.ILogicPersonManager>();
            for (int i = 0; i < 900 && persons.persons.TryGetValue(visitor.id, out var person) && person is GalraLio.MyGym.Logic.Persons.PersonVisitor; i++) game.Frames(1);
            Assert.False(persons.persons.TryGetValue(visitor.id, out var stayed) && stayed is GalraLio.MyGym.Logic.Persons.PersonVisitor);
            // The machines bought for it may start the equipment tutorial.
            game.FinishTutorials();
        }
            // A juicer comes into the juice bar with its character (as the bar's queue job
        // brings one, once the player's level opens a recipe) and sits on a stool with its order;
        // the player selects it (the character presenter) and drags the order onto its icon: the
        // order's juices leave the storage; the presenter's claim pays the order's coins.
        [Fact]
        public void JuicersOrderIsServedFromStorageAndPaysItsCoins()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var recipes = GalraLio.MyGym.Data.DataTables.instance.juiceRecipes;
            while (game.Get<IPlayerProfileManager>().level < recipes.Min(r => r.level))
            {
                LevelUp();
                gui.levelUp.Hide();
            }
            var juicer = Spawned<GalraLio.MyGym.Logic.Persons.PersonJuicer>(RoomType.JuiceBar);
            var presenter = UnityEngine.Object.FindObjectOfType<PresentationCharacterManagerGame>();
            var manager = game.Get<LogicQuests>().juiceQuests;
            for (int i = 0; i < 600 && !(manager.GetQuest(juicer.id) is var order && order != null && order.Objectives.Count > 0 && juicer.state == GalraLio.MyGym.Data.Person.PersonState.Workout); i++) game.Frames(1);
            var quest = manager.GetQuest(juicer.id);
            Assert.NotEmpty(quest.Objectives);

            var storage = game.Get<IStorage>();
            foreach (var objective in quest.Objectives)
                game.Get<IPlayerProfileManager>().AddResource(objective.Juice, objective.Amount, GalraLio.MyGym.Core.Analytics.SpendingInfo.Empty, true);
            var stock = quest.Objectives.Select(o => storage.GetResourcesCount(o.Juice)).ToList();
            int coins = Coins, reward = quest.Reward.coins.CalculateTotalReward().Amount;
            // Deselected with its order open (its icon hidden first, then the order's view told) and selected again.
            Assert.True(presenter.SelectCharacter(juicer.id));
            presenter.DeselectCharacter(juicer.id);
            Assert.True(presenter.SelectCharacter(juicer.id));
            var icon = GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIcon.instance;
            icon.dragHandler.OnBeginDrag(null);
            icon.dropHandler.OnDrop(null);
            icon.dragHandler.OnEndDrag(null);
            Assert.True(quest.Completed);
            for (int i = 0; i < quest.Objectives.Count; i++)
                Assert.Equal(stock[i] - quest.Objectives.Where(o => o.Juice == quest.Objectives[i].Juice).Sum(o => o.Amount), storage.GetResourcesCount(quest.Objectives[i].Juice));

            // The tap on the juicer's icon claims it (the presenter's claim).
            presenter.ClaimQuest(juicer.id);
            game.Frames(2);
            Assert.True(quest.Claimed);
            Assert.Equal(coins + reward, Coins);
            for (int i = 0; i < 900 && ((GalraLio.MyGym.Logic.Persons.IPersonManager)game.Get<GalraLio.MyGym.Logic.Persons.Facade.ILogicPersonManager>()).persons.ContainsKey(juicer.id); i++) game.Frames(1);
            game.FinishTutorials();
        }

        // A claimed daily quest's cooldown skipped draws a new quest at random; from level 6
        // on, the draw must not take the enum's old DailyQuest type (009 renamed it BackPack; it has
        // no quest class), which threw in DailyQuest.Create and left the claimed quest in place.
        [Fact]
        public void ANewDailyQuestDrawnAtRandomIsOneTheGameCanMake()
        {
            var quest = OpenDailyQuest();
            var manager = game.Get<LogicQuests>().DailyQuests;
            // The draw's first picks (a claimable daily bonus, a VideoAd not claimed this hour) put
            // aside for the test, and given back after it.
            var bonus = game.Get<LogicQuests>().DailyBonus;
            var bonusData = typeof(GalraLio.MyGym.Logic.Quests.DailyBonus.DailyBonusLogic)
                .GetField("persistentData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(bonus);
            var data = bonusData.GetType().GetField("data").GetValue(bonusData);
            var accepted = data.GetType().GetField("acceptedByUser");
            var wasAccepted = accepted.GetValue(data);
            var lastClaimed = new System.Collections.Generic.Dictionary<DailyQuestType, double>(manager.LastClaimed);
            accepted.SetValue(data, true);
            manager.LastClaimed[DailyQuestType.VideoAd] = System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks).TotalSeconds;
            try
            {
                var generator = new DailyQuestGenerator();
                game.Get<strange.extensions.injector.api.IInjectionBinder>().injector.Inject(generator, false);
                // The generator sees level 8 (the game's own level is left as it is for the other tests).
                var profile = System.Reflection.DispatchProxy.Create<IPlayerProfileManager, LevelEight>();
                ((LevelEight)(object)profile).Real = generator.PlayerProfile;
                generator.PlayerProfile = profile;
                for (int i = 0; i < 200; i++)
                    Assert.NotEqual(DailyQuestType.DailyQuest, generator.ReCreateQuest(quest).DailyQuestType);
            }
            finally
            {
                accepted.SetValue(data, wasAccepted);
                manager.LastClaimed = lastClaimed;
            }
        }

        // The starter "Equipment" daily quest (StartedQuestConfigs: its machine given as
        // Data) counts an exercise ended on a machine of that kind; its related id, which the
        // quest compares with the machine's, was left 0, so it never counted.
        [Fact]
        public void StarterEquipmentDailyQuestCountsAnExerciseOnItsMachine()
        {
            var generator = new DailyQuestGenerator();
            game.Get<strange.extensions.injector.api.IInjectionBinder>().injector.Inject(generator, false);
            // The starter quests are made only while the player has no daily quest: made here as Create makes them.
            var config = GalraLio.MyGym.Data.DataTables.instance.DailyQuestSettings.StartedQuestConfigs.First(c => c.Type == DailyQuestType.Equipment);
            var data = (DailyQuestData)typeof(DailyQuestGenerator)
                .GetMethod("GenerateQuestData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(generator, new object[] { config.Type, 0.1f, 0, config.GetQuestGradeConfig(0) });
            var quest = GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest.Create(data);
            var machine = new GalraLio.MyGym.Logic.Estate.Equipment();
            machine.Init(new EquipmentData(9999, data.equipment, RoomType.Club, 100));
            // The exercise-ended event as the quest receives it (sent to all, it would reach the game's other listeners).
            typeof(GalraLio.MyGym.Logic.Quests.DailyQuest.Types.EquipmentDailyQuest)
                .GetMethod("OnCharacterEndedExerciseEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(quest, new object[] { null, machine, data.equipment.exercises[0],
                    GalraLio.MyGym.Data.Person.ExerciseInitiator.Player, GalraLio.MyGym.Logic.Persons.ExerciseFlags.None });
            Assert.Equal(1, quest.IterationsDone);
        }

        // The HUD's daily quests button destroyed (as a scene change does): the count signal lets
        // go of it, so a later count does not reach the destroyed button.
        [Fact]
        public void DestroyedDailyQuestsButtonNoLongerHearsTheCount()
        {
            var original = UnityEngine.Object.FindObjectOfType<GUIRoot>().GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.Elements.Buttons.DailyQuestsHudButton>(true).First();
            var button = UnityEngine.Object.Instantiate(original, original.transform.parent);
            button.gameObject.SetActive(true);
            game.Frames(2);
            var signal = game.Get<DailyQuestsCountUpdated>();
            Assert.Contains(signal.listener.GetInvocationList(), d => d.Target == (object)button);

            UnityEngine.Object.Destroy(button.gameObject);
            game.Frames(1);
            Assert.DoesNotContain(signal.listener.GetInvocationList(), d => d.Target == (object)button);
        }

        /// <summary>A player profile at level 8, the rest the game's own.</summary>
        public class LevelEight : System.Reflection.DispatchProxy
        {
            public IPlayerProfileManager Real;

            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
                => method.Name == "get_level" ? 8 : method.Invoke(Real, args);
        }
    }
}
