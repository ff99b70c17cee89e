using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.Utils;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// The feature buildings, played through the facades their
    /// presenters call, taken from the running game. A building is unlocked as the player does it:
    /// the level through experience, the room through the icons over it (GameFixture.UnlockThroughItsIcons).
    /// </summary>
    [Collection("Game")]
    public class FeatureBuildingsTests
    {
        private static readonly SpendingInfo Gift = new SpendingInfo("Test", "Gift");

        private readonly GameFixture game;
        private readonly IPlayerProfileManager profile;
        private readonly IWallet wallet;
        private readonly IStorage storage;

        public FeatureBuildingsTests(GameFixture game)
        {
            this.game = game;
            profile = game.Get<IPlayerProfileManager>();
            wallet = game.Get<IWallet>();
            storage = game.Get<IStorage>();
        }

        [Fact]
        public void JuiceBar_FruitCollectedIsMadeIntoJuice_AndTheOrderPaysItsJuiceOnce()
        {
            var juiceBar = Unlocked<LogicJuiceBar>(RoomType.JuiceBar, 3);
            var recipe = DataTables.instance.juiceRecipes.First(r => r.ingredients.Count == 1);
            var fruit = recipe.ingredients.Keys.Single();
            var tree = juiceBar.FruitTrees.Values.First(t => t.Definition.type == fruit);
            Give(new Cost(Cost.CostType.BucksOnly, 50));
            int fruits = storage.GetResourcesCount(fruit);

            // The tree's overhead icon, the recipe dropped on the order panel, the order's skip.
            int collected = juiceBar.CollectFruitsFromTree(tree.Definition.name);
            Assert.True(collected >= recipe.ingredients[fruit], "collected " + collected);
            Assert.Equal(0, tree.NumFruits);
            Assert.Equal(fruits + collected, storage.GetResourcesCount(fruit));
            while (juiceBar.Orders.Count >= juiceBar.orderSlotsAvailable) Assert.True(juiceBar.ClaimOrder(0));
            var queued = juiceBar.Orders.ToList();
            int juices = storage.GetResourcesCount(recipe.id);
            Assert.True(juiceBar.Make(recipe));
            Assert.Equal(fruits + collected - recipe.ingredients[fruit], storage.GetResourcesCount(fruit));
            var order = juiceBar.Orders.Except(queued).Single();
            var skip = order.TrySkipAsync();
            game.Frames(1);

            Assert.Equal(SkipResult.Skipped, skip.Result);
            Assert.DoesNotContain(juiceBar.Orders, o => ReferenceEquals(o, order));
            Assert.Equal(juices + 1, storage.GetResourcesCount(recipe.id));
            Assert.False(juiceBar.ClaimOrder(order));
            Assert.Equal(juices + 1, storage.GetResourcesCount(recipe.id));
        }

        /// <summary>
        /// The juice cloud over the bar: two juices of one recipe ready in the orders show
        /// two juice images in it, the second a copy of the first made for it.
        /// </summary>
        [Fact]
        public void JuiceBar_TwoReadyJuicesShowTwoImagesInTheJuiceCloud()
        {
            var juiceBar = Unlocked<LogicJuiceBar>(RoomType.JuiceBar, 3);
            var recipe = RecipeOfOneFruitWithNoneInStorage();
            while (juiceBar.Orders.Count > 0) Assert.True(juiceBar.ClaimOrder(0));
            game.Frames(40);
            Assert.True(juiceBar.BuyShortageOfFruits(recipe));
            Assert.True(juiceBar.BuyShortageOfFruits(recipe));
            foreach (var o in juiceBar.Orders) o.Time.FastForward(o.Time.SecondsToFinish + 1);

            // The cloud takes the ready orders once a second.
            game.Frames(40);
            var cloud = GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudView.instance;
            var shown = cloud.GetComponentsInChildren<GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudViewItem>(true)
                .Count(i => i.gameObject.activeSelf);
            Assert.Equal(2, shown);
        }

        /// <summary>
        /// The juice cloud over the bar claims the finished orders, and only those: an order made
        /// and finished before two more were made sorts after them, so once the first of those is
        /// done too, the finished ones are the first and the last; the one still being made stays.
        /// </summary>
        [Fact]
        public void JuiceBar_TheCloudClaimsTheFinishedOrders_AndLeavesTheOneStillBeingMade()
        {
            var juiceBar = Unlocked<LogicJuiceBar>(RoomType.JuiceBar, 3);
            var recipe = DataTables.instance.juiceRecipes.First(r => r.ingredients.Count == 1);
            var fruit = recipe.ingredients.Keys.Single();
            int makeFrames = (int)(recipe.make_time.TotalSeconds * 30) + 30;
            while (juiceBar.Orders.Count > 0) Assert.True(juiceBar.ClaimOrder(0));
            while (juiceBar.orderSlotsAvailable < 3)
            {
                Give(new Cost(Cost.CostType.BucksOnly, juiceBar.GetOrderUnlockCost()));
                juiceBar.OnOrderSlotUnlockClick();
            }
            storage.AddResource(fruit, 3 * recipe.ingredients[fruit], true, Gift);
            int juices = storage.GetResourcesCount(recipe.id);
            Assert.True(juiceBar.Make(recipe));
            game.Frames(makeFrames);
            Assert.True(juiceBar.Make(recipe));
            Assert.True(juiceBar.Make(recipe));
            var made = juiceBar.Orders.ToList();
            game.Frames(makeFrames);
            Assert.Equal(new[] { true, false, true }, made.Select(o => o.Time.SecondsToFinish <= 0));

            Object.FindObjectOfType<GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudView>().btn.onClick.Invoke();
            game.Frames(2);

            Assert.Same(made[1], juiceBar.Orders.Single());
            Assert.Equal(juices + 2, storage.GetResourcesCount(recipe.id));
        }

        /// <summary>
        /// The juice bar add-on's shop: the camera taken to the juice cafe (open from the
        /// start, as its data says), the cafe takes it in and is the active room; there the shop's
        /// customize paints the cafe's floor: a floor of that shop dragged onto a tapped tile of the
        /// cafe is offered, paid and laid in the cafe's saved blocks, the window staying open.
        /// </summary>
        [Fact]
        public void JuiceCafe_AFloorOfTheJuiceBarShopIsBoughtAndLaidThere()
        {
            var floor = game.Get<ShoppingProvider>().Get<GalraLio.MyGym.Modules.JuiceBar.Shopping.JuiceBarShop>().GetItems<FloorShopItem>()
                .First(f => !f.AlreadyBought && f.Price.IsCoinsOnly() && f.Price.Coins().Amount > 0);
            ReachLevel(floor.Price.Level);
            Give(new Cost(Cost.CostType.CoinsOnly, 5000));
            var rooms = Object.FindObjectOfType<GalraLio.MyGym.Presentation.Base.BasePresenter>().clubInteractionProvider;
            var cafe = game.Get<IRoomManager>().GetView(RoomType.JuiceCafe);
            string ClubFloors() => string.Join(",", game.Get<IRoomManager>().Get(RoomType.Club).Blocks.SelectMany(b => b.Serialize().floorTiles));
            var clubFloors = ClubFloors();
            var modal = Object.FindObjectOfType<GalraLio.MyGym.Core.Strange.GlobalRoot>().GetComponentInChildren<GalraLio.MyGym.View.UI.ModalConfirmWindow>(true);
            // The tutorials and windows that others left closed, as the player does first.
            game.FinishTutorials();
            game.Dispatch("WindowHideRequest");
            game.Frames(2);
            rooms.TransitionToRoomRequest("JuiceCafe");
            for (int i = 0; i < 300 && rooms.activeRoomName != "JuiceCafe"; i++) game.Frames(1);
            Assert.Equal("JuiceCafe", rooms.activeRoomName);
            game.Get<GalraLio.MyGym.Core.Strange.Signals.WindowRequestSignal>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.JuiceBarShopWindowType());
            game.Frames(10);
            game.Dispatch("JuiceBarShopWindowViewModel.Customize");
            game.Frames(30);
            try
            {
                var item = Object.FindObjectsOfType<GalraLio.Shared.Views.UI.InteriorDraggable>().Single(d => d.ItemViewModel.Data == floor);
                var itemAt = (UnityEngine.Vector2)item.transform.position;
                var tileAt = (UnityEngine.Vector2)UnityEngine.Camera.main.WorldToScreenPoint(cafe.HomeFocusPosition);
                game.Get<GalraLio.MyGym.View.Inputs.UserTappedOnScreen>().Dispatch(Touch(HedgehogTeam.EasyTouch.EasyTouch.EvtType.On_SimpleTap, tileAt));
                var tile = cafe.FloorPainter.SelectedTile;
                int coins = game.Get<IWallet>().GetAmountOf(CurrencyType.Coins);
                var drag = new Galralio.FairyChef.Controllers.Modes.DraggingUiElementMode(item, Touch(HedgehogTeam.EasyTouch.EasyTouch.EvtType.On_TouchStart, itemAt));
                drag.OnDrag(Touch(HedgehogTeam.EasyTouch.EasyTouch.EvtType.On_Drag, itemAt + new UnityEngine.Vector2(100, 0)));
                drag.OnDrag(Touch(HedgehogTeam.EasyTouch.EasyTouch.EvtType.On_Drag, tileAt));
                drag.OnTouchUp(Touch(HedgehogTeam.EasyTouch.EasyTouch.EvtType.On_TouchUp, tileAt));
                game.Frames(2);
                Assert.True(modal.isShown);
                game.Dispatch("ModalConfirmWindow.OnConfirmClick");
                game.Frames(2);

                Assert.Equal(coins - floor.Price.Coins().Amount, game.Get<IWallet>().GetAmountOf(CurrencyType.Coins));
                Assert.True(floor.AlreadyBought);
                Assert.Equal(tile, cafe.FloorPainter.SelectedTile);
                Assert.Equal(clubFloors, ClubFloors());
                Assert.Contains(floor.Id, game.Get<IRoomManager>().Get(RoomType.JuiceCafe).Serialize().blocks.SelectMany(b => b.floorTiles));
                Assert.Equal("JuiceCafe", rooms.activeRoomName);
                Assert.NotNull(Object.FindObjectOfType<GalraLio.MyGym.View.UI.Windows.Customize.GymCustomizeViewModel>());
            }
            finally
            {
                if (modal.isShown) modal.OnCancelClick();
                game.Dispatch("WindowHideRequest");
                game.Frames(2);
                rooms.TransitionToRoomRequest("Club");
                for (int i = 0; i < 300 && rooms.activeRoomName != "Club"; i++) game.Frames(1);
            }

            HedgehogTeam.EasyTouch.Gesture Touch(HedgehogTeam.EasyTouch.EasyTouch.EvtType type, UnityEngine.Vector2 at) => new HedgehogTeam.EasyTouch.Gesture { type = type, position = at };
        }

        [Fact]
        public void JuiceBar_RecipeShortOfFruitsIsRefused_AndTheShortageIsBoughtWithBucksIntoAnOrder()
        {
            var juiceBar = Unlocked<LogicJuiceBar>(RoomType.JuiceBar, 3);
            var recipe = RecipeOfOneFruitWithNoneInStorage();
            var fruit = recipe.ingredients.Keys.Single();
            int orders = juiceBar.Orders.Count, bucks = wallet.GetAmountOf(CurrencyType.FitBucks);

            // The recipe dropped on the order panel without its fruits: refused, nothing spent.
            Assert.False(juiceBar.Make(recipe));
            Assert.Equal(orders, juiceBar.Orders.Count);
            Assert.Equal(bucks, wallet.GetAmountOf(CurrencyType.FitBucks));

            // The shortage window's confirm buys the missing fruits with bucks and makes the juice.
            var price = storage.GetExtraBucksPrice(recipe.cost.ToItemPrice()).value;
            Assert.True(price > 0);
            Assert.True(juiceBar.BuyShortageOfFruits(recipe));
            Assert.Equal(bucks - price, wallet.GetAmountOf(CurrencyType.FitBucks));
            Assert.Equal(0, storage.GetResourcesCount(fruit));
            Assert.Equal(orders + 1, juiceBar.Orders.Count);
            Assert.Contains(juiceBar.Orders, o => o.Type == recipe.id && o.Time.SecondsToFinish > 0);

            // The next order waits for the one before: it is ready a make time later.
            float first = juiceBar.Orders.Max(o => o.Time.SecondsToFinish);
            Assert.True(juiceBar.BuyShortageOfFruits(recipe));
            float next = juiceBar.Orders.Max(o => o.Time.SecondsToFinish);
            Assert.InRange(next - first, (float)recipe.make_time.TotalSeconds - 1, (float)recipe.make_time.TotalSeconds + 1);
        }

        [Fact]
        public void SportAgency_AnOfferIsBoughtForCoins_AndASportsmanSoldPaysHalfAgainHisPrice()
        {
            var sportsmen = Unlocked<LogicSportsmen>(RoomType.SportClub, DataTables.instance.balanceData.Agency.startLevel);
            var agency = game.Get<LogicSportAgency>();
            Assert.True(agency.CanUseMyFeature.CanUse);
            Give(new Cost(Cost.CostType.CoinsOnly, 20000));
            int Coins() => wallet.GetAmountOf(CurrencyType.Coins);
            int Members() => sportsmen.members.Count(m => m.state != PersonState.Leaving && m.state != PersonState.Sentenced);

            // An offer's buy button (PresentationSportAgency.OnBuyClick): paid, and he comes in.
            int idx = agency.slotsBuy.FindIndex(s => !s.isSold);
            var offer = agency.slotsBuy[idx];
            int coins = Coins(), members = Members();
            agency.Buy_Click(idx);
            game.Frames(2);
            Assert.True(offer.isSold);
            Assert.Equal(coins - offer.cost.value, Coins());
            Assert.Equal(members + 1, Members());

            // A sportsman picked for a sell slot, the slot's sell button; when its timer ends,
            // the claim pays the sale.
            var bought = sportsmen.members.Single(m => m.name == offer.name);
            for (int i = 0; i < 300 && bought.state != PersonState.Idle; i++) game.Frames(1);
            Assert.True(agency.SendSportsmanToSlot(offer.type));
            int slot = agency.slotsSell.FindIndex(s => s.state == SportAgencySellSlot.State.Sell);
            agency.Sell_Click(slot);
            game.Frames(2);
            Assert.Equal(members, Members());
            agency.slotsSell[slot].timer.FastForward(SportAgencySellSlot.SellTimeSeconds + 1);
            agency.SellTimeOut(slot);
            coins = Coins();
            agency.SellClaim_Click(slot);
            Assert.Equal(coins + agency.SportsmanPrice(offer.type), Coins());
            Assert.True(agency.slotsSell[slot].isFree);
        }

        [Fact]
        public void SportAgency_OffersStayUntilTheirTimerEnds_ThenAllAreRenewed()
        {
            ReachLevel(DataTables.instance.balanceData.Agency.startLevel);
            var agency = game.Get<LogicSportAgency>();
            var renewal = agency.timerBuySlots;
            Assert.InRange(renewal.SecondsToFinish, 1, 4 * 3600);
            agency.slotsBuy[0].isSold = true;
            game.Frames(2);
            Assert.True(agency.slotsBuy[0].isSold);
            Assert.Same(renewal, agency.timerBuySlots);

            renewal.FastForward(renewal.SecondsToFinish + 1);
            game.Frames(2);
            Assert.False(agency.slotsBuy[0].isSold);
            Assert.NotSame(renewal, agency.timerBuySlots);
            Assert.InRange(agency.timerBuySlots.SecondsToFinish, 4 * 3600 - 5, 4 * 3600);
            Assert.Equal(4, agency.slotsBuy.Count);
        }

        [Fact]
        public void SportClub_CapacityIsBoughtWithResources_AndAVisitorWhoseQuestSaysSoBecomesASportsman()
        {
            var sportsmen = Unlocked<LogicSportsmen>(RoomType.SportClub, 4);
            var gui = Object.FindObjectOfType<GUIRoot>();
            Assert.True(sportsmen.CanExpand());
            int next = sportsmen.nextCapacity;
            var cost = sportsmen.expandCost;
            foreach (var resource in cost.resources) storage.AddResource(resource.Key, resource.Value, true, Gift);
            var stored = cost.resources.ToDictionary(r => r.Key, r => storage.GetResourcesCount(r.Key));

            // The sportsmen window's capacity button (once the camera's moves, at most a second
            // each, have ended): the camera goes to the sport club and the buy window opens, whose
            // buy button pays.
            game.Frames(40);
            gui.sportsmen.genericView.GetComponent<Button>("btnIncCapacity").onClick.Invoke();
            game.Frames(90);
            gui.buyWithResources.genericView.GetComponent<Button>("btnBuy").onClick.Invoke();
            Assert.Equal(next, sportsmen.GetSportsmenCapacity());
            foreach (var resource in cost.resources) Assert.Equal(stored[resource.Key] - resource.Value, storage.GetResourcesCount(resource.Key));

            // A visitor whose quest draws the sportsman (the quest manager's chance) claims it at
            // its end (the overhead icon): he goes over to the sport club, without the coins.
            var persons = game.Get<IPersonManager>();
            var visitor = persons.CreateVisitor(RoomType.Club, Person.EntranceMode.ImmediateEntrance);
            for (int i = 0; i < 300 && visitor.state != PersonState.Idle; i++) game.Frames(1);
            Assert.Equal(PersonState.Idle, visitor.state);
            var quest = visitor.visitorQuest;
            quest.ShouldBecomeSportsman = true;
            for (int i = 0; i < 100 && !quest.Completed; i++)
            {
                var objective = quest.Objectives.First(o => !o.Completed);
                quest.CompleteStep(objective.Exercise ?? DataTables.instance.exercises.Values.First(e => e.equipment != null && quest.CanUseEquipment(e.equipment, e.tier)), 0);
            }
            int members = sportsmen.members.Count(), coins = wallet.GetAmountOf(CurrencyType.Coins);
            Object.FindObjectOfType<PresentationCharacterManagerGame>().ClaimQuest(visitor.id);
            game.Frames(2);
            Assert.True(quest.Claimed);
            Assert.Equal(members + 1, sportsmen.members.Count());
            Assert.IsType<PersonSportsman>(persons.GetPerson(visitor.id));
            Assert.Equal(coins, wallet.GetAmountOf(CurrencyType.Coins));
        }

        [Fact]
        public void SportLaneQuest_ClaimBuysTheMissingSportsmen_ThenTheCooldownIsSkippedIntoANewRound()
        {
            var lane = game.Get<SportLaneQuestLogic>();
            var board = Object.FindObjectOfType<GUIRoot>().sportLaneQuest;
            Give(new Cost(Cost.CostType.BucksOnly, 300));
            if (lane.CurrentStateSkippable != null) SkipLaneCooldown(lane, board);

            // The board's claim button (the presenter's selected quest, the first) and the
            // bucks window's confirm for the sportsmen that are missing.
            var quest = lane.CurrentLaneQuest.GetQuest(0);
            var shortage = quest.GetSporsmenShortage(game.Get<LogicSportsmen>());
            int coins = wallet.GetAmountOf(CurrencyType.Coins), bucks = wallet.GetAmountOf(CurrencyType.FitBucks), level = profile.level;
            board.genericView.GetComponent<Button>("claimButton").onClick.Invoke();
            if (shortage.Length > 0) Object.FindObjectOfType<GUIRoot>().confirmWithBucks.OnConfirm();
            game.Frames(2);

            Assert.True(quest.Claimed);
            // The reward's experience may bring a level up, whose reward comes in coins too.
            int reward = quest.rewards.Where(r => r.rewardType == SportQuestRewardType.Coin).Sum(r => r.count);
            if (profile.level == level) Assert.Equal(coins + reward, wallet.GetAmountOf(CurrencyType.Coins));
            else Assert.True(wallet.GetAmountOf(CurrencyType.Coins) >= coins + reward);
            var sequence = lane.SequenceReward as CurrencyReward;
            Assert.Equal(bucks - LogicSportsmen.GetSportsmanCost(shortage).value
                         + quest.rewards.Where(r => r.rewardType == SportQuestRewardType.Fitbucks).Sum(r => r.count)
                         + (sequence != null && sequence.CurrencyType == CurrencyType.FitBucks ? sequence.Currency.Amount : 0),
                         wallet.GetAmountOf(CurrencyType.FitBucks));

            // The rest of the round claimed, the cooldown comes; its skip starts a new round.
            for (int i = 1; lane.CurrentStateSkippable == null && i < lane.CurrentLaneQuest.GetQuestList().Count; i++)
                lane.Claim(i, lane.CurrentLaneQuest.GetQuest(i).GetSporsmenShortage(game.Get<LogicSportsmen>()));
            Assert.NotNull(lane.CurrentStateSkippable);
            SkipLaneCooldown(lane, board);
            Assert.NotEmpty(lane.CurrentLaneQuest.GetQuestList());
            Assert.DoesNotContain(lane.CurrentLaneQuest.GetQuestList(), q => q.Claimed);
            game.Dispatch("WindowHideRequest");
        }

        /// <summary>
        /// The board's claim with sportsmen missing, the bucks window's shop button: the sport
        /// agency's buy tab takes the screen, and once it is closed, no other window open, the
        /// board comes back.
        /// </summary>
        [Fact]
        public void SportLaneQuest_AgencyOpenedForTheMissingSportsmen_GivesTheBoardBackWhenClosed()
        {
            Unlocked<LogicSportsmen>(RoomType.SportClub, DataTables.instance.balanceData.Agency.startLevel);
            var lane = game.Get<SportLaneQuestLogic>();
            var gui = Object.FindObjectOfType<GUIRoot>();
            var board = gui.sportLaneQuest;
            Give(new Cost(Cost.CostType.BucksOnly, 300));
            if (lane.CurrentStateSkippable != null) SkipLaneCooldown(lane, board);
            game.Dispatch("WindowHideRequest");
            // The camera's move to the unlocked club ended, so no room change closes the windows.
            game.Frames(300);
            Assert.NotEmpty(lane.CurrentLaneQuest.GetQuest(0).GetSporsmenShortage(game.Get<LogicSportsmen>()));
            board.Show();
            game.Frames(2);
            board.genericView.GetComponent<Button>("claimButton").onClick.Invoke();
            game.Frames(2);
            gui.confirmWithBucks.genericView.GetComponent<Button>("btnShop").onClick.Invoke();
            game.Frames(2);
            Assert.True(gui.sportsmenAgency.isVisible);
            Assert.False(board.isVisible);

            gui.sportsmenAgency.Hide();
            game.Frames(2);

            Assert.True(board.isVisible);
            game.Dispatch("WindowHideRequest");
            game.Frames(2);
        }

        [Fact]
        public void SportsmanTraining_TheExerciseSpendsItsResource_AndTheSportsmanEndsItOfTheHigherType()
        {
            var sportsmen = Unlocked<LogicSportsmen>(RoomType.SportClub, 4);
            var training = game.Get<SportsmanTrainingLogic>();
            // The sport equipment of the shop's card, its assembly skipped for bucks.
            var bought = game.Get<ShoppingProvider>().DefaultShop.GetItems<SportEquipShopItem>().First();
            var exercise = training.GetExercisesForEquip(bought.Id).Single(e => e.exerciseTier == 0);
            var equipment = game.Get<IEquipmentManager>();
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(exercise.equipmentId, new EquipmentPlacement(new RoomCoordinates(2, 4), 0));
            var machine = equipment.Equipments[id];
            Give(new Cost(Cost.CostType.BucksOnly, 200));
            machine.Skippable.TrySkipAsync(null);
            game.Frames(2);
            Assert.Equal(EquipmentState.Idle, machine.state);
            var sportsman = sportsmen.GetMember(sportsmen.CreateSportsman(exercise.trainFrom, PersonAppearance.Gender.Male, Gift));
            for (int i = 0; i < 300 && sportsman.state != PersonState.Idle; i++) game.Frames(1);
            storage.AddResource(exercise.needResource, 1, true, Gift);
            int resources = storage.GetResourcesCount(exercise.needResource);

            // The exercise picked in the training view of the selected machine, then the
            // sportsman's skip for bucks (the HUD skip panel) once he works out.
            Assert.True(training.Train(exercise, machine.id, sportsman.id));
            Assert.Equal(resources - 1, storage.GetResourcesCount(exercise.needResource));
            // He walks from the sport club to the machine in the gym.
            for (int i = 0; i < 1200 && sportsman.state != PersonState.Workout; i++) game.Frames(1);
            var skip = sportsman.Skippable.TrySkipAsync(null);
            game.Frames(2);
            Assert.Equal(SkipResult.Skipped, skip.Result);
            // The skip leaves two seconds of the exercise.
            for (int i = 0; i < 150 && sportsman.state == PersonState.Workout; i++) game.Frames(1);
            Assert.Equal(exercise.trainTo, sportsman.sportsmanType);
        }

        [Fact]
        public void SportTimeQuest_ClaimPaysTheRewardsTakesTheSportsmen_AndStartsTheWaitForTheNextQuest()
        {
            var logic = TimeQuestOpen();
            var sportsmen = game.Get<LogicSportsmen>();
            var quest = logic.quest;
            int OnHand(SportsmanType type) => sportsmen.GetSportsmanCount(type, null, PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete);
            int Members(SportsmanType type) => sportsmen.members.Count(m => m.sportsmanType == type && m.state != PersonState.Leaving && m.state != PersonState.Sentenced);
            foreach (var objective in quest.Objectives)
                for (int i = OnHand(objective.sportsmanType); i < objective.IterationsGoal; i++)
                    sportsmen.CreateSportsman(objective.sportsmanType, PersonAppearance.Gender.Male, Gift);
            Assert.Equal(0, logic.GetNeededSportsmensCount(quest));
            var members = quest.Objectives.ToDictionary(o => o.sportsmanType, o => Members(o.sportsmanType));
            var resources = quest.rewards.Where(r => r.rewardType == SportQuestRewardType.Resource).ToList();
            var stock = resources.Select(r => storage.GetResourcesCount(r.itemId)).ToList();
            int points = profile.GetFitPointsCount();

            // The time quest window's claim button (SportTimeQuestPresenter), nobody missing.
            var view = Object.FindObjectOfType<GUIRoot>().sportTimeQuest;
            view.Show();
            game.Frames(2);
            view.genericView.GetComponent<Button>("claimButton").onClick.Invoke();
            game.Frames(2);

            Assert.True(quest.Claimed);
            foreach (var objective in quest.Objectives)
                Assert.Equal(members[objective.sportsmanType] - objective.IterationsGoal, Members(objective.sportsmanType));
            for (int i = 0; i < resources.Count; i++)
                Assert.Equal(stock[i] + resources[i].count, storage.GetResourcesCount(resources[i].itemId));
            Assert.Equal(points + quest.rewards.Where(r => r.rewardType == SportQuestRewardType.FitPoints).Sum(r => r.count), profile.GetFitPointsCount());
            Assert.InRange(quest.newQuestTimer.secondsToFinish, 55, 60);
            Assert.Same(quest, logic.quest);
            view.Hide();
            game.Dispatch("WindowHideRequest");
            UntilGone(sportsmen.members.Where(m => m.state == PersonState.Leaving).ToList());
        }

        [Fact]
        public void SportTimeQuest_MissingSportsmenAreBoughtAtTenBucksEach_AndTheWaitIsSkippedForTen()
        {
            var logic = TimeQuestOpen();
            var quest = logic.quest;
            var first = quest.Objectives[0].sportsmanType;
            game.Get<LogicSportsmen>().RemoveSportsmen(first, game.Get<LogicSportsmen>().GetSportsmanCount(first), Gift);
            int price = 10 * logic.GetNeededSportsmensCount(quest);
            Assert.True(price >= 10);
            int Bucks() => wallet.GetAmountOf(CurrencyType.FitBucks);
            wallet.Add((price - 1).Of<FitBucks>());
            wallet.Spend((Bucks() - (price - 1)).Of<FitBucks>());

            Assert.Throws<NeedMoreBucksException>(() => logic.BuyCompleteAndClaim());
            Assert.Equal(price - 1, Bucks());
            Assert.False(quest.Claimed);

            wallet.Add(1.Of<FitBucks>());
            logic.BuyCompleteAndClaim();
            Assert.True(quest.Claimed);
            Assert.Equal(0, Bucks());

            wallet.Add(10.Of<FitBucks>());
            logic.SkipTimer();
            Assert.Equal(0, Bucks());
            Assert.Equal(0, quest.newQuestTimer.secondsToFinish);
            Assert.NotSame(quest, logic.quest);
            Assert.False(logic.quest.Claimed);
            game.Dispatch("WindowHideRequest");
            UntilGone(game.Get<LogicSportsmen>().members.Where(m => m.state == PersonState.Leaving).ToList());
        }

        /// <summary>
        /// The time quest once its level is reached and the sport club unlocked; a claimed quest
        /// whose wait has run out gives way to the next one when read.
        /// </summary>
        private SportTimeQuestLogic TimeQuestOpen()
        {
            var logic = Unlocked<SportTimeQuestLogic>(RoomType.SportClub, DataTables.instance.balanceData.Quests.TimeQuests.startLevel);
            Assert.True(logic.canUseMyFeature.CanUse);
            logic.quest.newQuestTimer?.FastForward(60);
            return logic;
        }

        /// <summary>
        /// The sportsmen that a claim sent away, followed out of the club (on their way they show
        /// as idle for a while), so that no other test counts them.
        /// </summary>
        private void UntilGone(System.Collections.Generic.List<PersonSportsman> leaving)
        {
            var sportsmen = game.Get<LogicSportsmen>();
            for (int i = 0; i < 1200 && sportsmen.members.Any(leaving.Contains); i++) game.Frames(1);
            Assert.DoesNotContain(sportsmen.members, leaving.Contains);
        }

        /// <summary>The board's skip button on the cooldown, paid with bucks; the next round opens.</summary>
        private void SkipLaneCooldown(SportLaneQuestLogic lane, SportLaneQuestView board)
        {
            var cooldown = lane.CurrentStateSkippable;
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks), cost = cooldown.SkipCost.FitBucks().Amount;
            Assert.True(cost > 0);
            board.genericView.GetComponent<Button>("skipCooldownButton").onClick.Invoke();
            game.Frames(2);
            Assert.Equal(bucks - cost, wallet.GetAmountOf(CurrencyType.FitBucks));
            lane.FinishCooldownStateIfCan();
            Assert.Null(lane.CurrentStateSkippable);
        }

        private T Unlocked<T>(RoomType room, int level)
        {
            ReachLevel(level);
            var rooms = game.Get<IRoomManager>();
            var building = rooms.Get(room);
            if (building.ExpandLevel == 0)
            {
                Give(new Cost(Cost.CostType.CoinsOnly, 5000));
                game.UnlockThroughItsIcons(room);
                if (room == RoomType.JuiceBar) JuiceBarTutorialPlayed();
            }
            // The tutorials that the unlock or the levels start, followed to their end.
            game.FinishTutorials();
            Assert.True(building.ExpandLevel > 0);
            return game.Get<T>();
        }

        /// <summary>
        /// The juice bar's unlock starts its tutorial by itself, whose first step takes the
        /// camera over from the unlock's own move to the bar; it is played to its end as the
        /// player does: a juice made and skipped, the window closed, its juicer served, the tree
        /// picked, the juicer's reward claimed.
        /// </summary>
        private void JuiceBarTutorialPlayed()
        {
            var gui = Object.FindObjectOfType<GUIRoot>();
            var juiceBar = game.Get<LogicJuiceBar>();
            for (int i = 0; i < 300 && !gui.makeJuice.isVisible; i++) game.Frames(1);
            Assert.True(gui.makeJuice.isVisible);
            game.Frames(5);
            Assert.True(juiceBar.Make(DataTables.instance.juiceRecipes.First(r => r.ingredients.Count == 1)));
            game.Frames(30);
            juiceBar.TrySkipAsync(0);
            game.Frames(30);
            gui.makeJuice.Hide();
            var persons = (IPersonManager)game.Get<GalraLio.MyGym.Logic.Persons.Facade.ILogicPersonManager>();
            PersonJuicer juicer = null;
            for (int i = 0; i < 900 && !((juicer = persons.persons.Values.OfType<PersonJuicer>().LastOrDefault()) != null && juicer.state == PersonState.Workout); i++) game.Frames(1);
            game.Frames(30);
            var presenter = Object.FindObjectOfType<PresentationCharacterManagerGame>();
            Assert.True(presenter.SelectCharacter(juicer.id));
            game.Frames(30);
            var icon = GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIcon.instance;
            icon.dragHandler.OnBeginDrag(null);
            icon.dropHandler.OnDrop(null);
            icon.dragHandler.OnEndDrag(null);
            game.Frames(60);
            var tree = juiceBar.FruitTrees.Values.First(t => t.NumFruits > 0);
            juiceBar.CollectFruitsFromTree(tree.Definition.name);
            game.Frames(150);
            presenter.ClaimQuest(juicer.id);
            game.Frames(5);
            Assert.Contains("[Tutorial] Sequence TutorSequenceJuiceBar finished!", game.Output);
            Assert.True(game.Get<GalraLio.MyGym.Logic.Tutorial.LogicTutorial>().IsTutorialFinished<GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences.JuiceBarTutorialSequence>());
            // The tree grown back, as the tutorial found it, for the tests after it.
            while (!tree.IsAtCap) tree.TrySkipAsync(GalraLio.MyGym.Logic.Common.SkipLogic.Settings.FreeSkipSettings.Instance);
        }

        /// <summary>
        /// Experience through the profile up to the level. Each level-up opens the level-up
        /// window, whose list of unlocks has no item prefab here: it throws once the level is set,
        /// and the window is closed as a tap beside it does.
        /// </summary>
        private void ReachLevel(int level)
        {
            if (profile.level >= level) return;
            while (profile.level < level)
            {
                try
                {
                    profile.AddExperience(50);
                }
                catch (System.NullReferenceException)
                {
                }
            }
            game.Dispatch("WindowHideRequest");
        }

        /// <summary>A juice recipe of one fruit, with bucks given and none of its fruit left in the storage.</summary>
        private GalraLio.MyGym.Data.JuiceBar.JuiceRecipesTableData RecipeOfOneFruitWithNoneInStorage()
        {
            var recipe = DataTables.instance.juiceRecipes.First(r => r.ingredients.Count == 1);
            var fruit = recipe.ingredients.Keys.Single();
            Give(new Cost(Cost.CostType.BucksOnly, 50));
            var have = storage.GetResourcesCount(fruit);
            if (have > 0) storage.SpendResource(fruit, Gift, have);
            return recipe;
        }

        private void Give(Cost cost)
        {
            profile.AddPriceAsReward(cost.ToItemPrice(), Gift, true);
        }
    }
}
