using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GalraLio;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Modules;
using GalraLio.MyGym.Modules.Xmas;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Network;
using GalraLio.MyGym.Modules.Xmas.Shop;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.Trainers.Idle.Logic;
using Newtonsoft.Json.Linq;
using Xunit;
using GameStartedData = Logic.FacadesBase.GameStartedData;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// The add-ons (juice bar, trainers, wheel of fortune, Xmas), notifications and the SDK glue,
    /// played in the running game.
    /// </summary>
    [Collection("Game")]
    public class ModulesTests
    {
        private readonly GameFixture game;

        public ModulesTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>A clock set to a given moment, for the Xmas timeline.</summary>
        private sealed class FixedClock : IDateTime
        {
            public DateTime Now { get; set; }
            public DateTime UtcNow => Now.ToUniversalTime();
            public DateTime MinValue => DateTime.MinValue;
            public DateTime MaxValue => DateTime.MaxValue;
        }

        private PersonTrainer AnyTrainer()
        {
            var trainers = game.Get<LogicTrainers>();
            // The NewTrainer cut scene's sequence (TutorSequenceNewTrainer) brings the trainer in
            // this way.
            return trainers.Trainers.FirstOrDefault() ??
                   game.Get<IPersonManager>().CreateTrainer(RoomType.Club, Person.EntranceMode.NoMove, "Coach");
        }

        [Fact]
        public void AddonsAreInstalledInBothContexts()
        {
            Assert.Equal(new[] { "JuiceBar", "MyGym.WheelOfFortune", "Addons.Xmas", "MyGym.Trainer" }.OrderBy(n => n),
                         game.Get<GameContextInstallersHolder>().ActiveAddons.OrderBy(n => n));

            // Shops, tutorial folders and saved logic of the add-ons are in the game scene.
            var shops = game.Get<ShoppingProvider>();
            Assert.NotNull(shops.GetShop(XmasConfig.Xmas));
            Assert.NotNull(shops.Get<GalraLio.MyGym.Modules.JuiceBar.Shopping.JuiceBarShop>());
            var persistents = game.Get<GalraLio.MyGym.Logics.LogicGuard>().Persistents;
            Assert.Contains(persistents, p => p is LogicWheelOfFortune);
            Assert.Contains(persistents, p => p is XmasLogic);
            // The add-ons' logic initializers ran: the idle trainer and the wheel are ready.
            Assert.NotNull(game.Get<LogicIdleTrainer>().Configs);
        }

        // The hire is paid, then the NewTrainer cut scene runs (the scenario runner holds
        // it) and the saves go on again. The cut scene's state machine runs its step
        // (PerformLegacySequenceStep) for TutorSequenceNewTrainer, which runs the car's cut scene,
        // brings the trainer in and offers to rename him, and then finishes the scene; the car's
        // animation ends the car's.
        [Fact]
        public void TrainerHireIsPaidThenTheNewTrainerCutSceneBringsHimIn()
        {
            game.FinishTutorials();
            var trainers = game.Get<LogicTrainers>();
            var wallet = game.Get<IWallet>();
            var runner = game.Get<GalraLio.MyGym.Logic.Scenarios.IScenarioRunner>();
            var price = trainers.HireCost.ToItemPrice().Currencies.Single();
            wallet.Add(price);
            int balance = wallet.GetAmountOf(price.Type);
            int count = trainers.Trainers.Count();
            var saves = new List<SaveBehaviour>();
            Action<SaveBehaviour, SaveBlockingContext> listener = (behaviour, context) => { if (context == SaveBlockingContext.TrainerSequence) saves.Add(behaviour); };
            game.Get<ChangeSaveBehaviour>().AddListener(listener);
            bool hired = false;
            try
            {
                trainers.HireTrainer(() => hired = true, () => { });
            }
            finally
            {
                game.Get<ChangeSaveBehaviour>().RemoveListener(listener);
            }

            Assert.True(hired);
            Assert.Equal(balance - price.Amount, wallet.GetAmountOf(price.Type));
            Assert.Equal(new[] { SaveBehaviour.SaveDisabled, SaveBehaviour.SaveEnabled }, saves);
            var newTrainer = UnityEngine.Object.FindObjectsOfType<CutScene>().Single(c => c.Id == CutScene.NewTrainer);
            Assert.True(runner.IsAnyScenarioRunning);

            // The cut scene's state machine runs the sequence and then finishes the scene.
            for (int i = 0; i < 900 && newTrainer; i++) game.Frames(1);
            Assert.False(newTrainer);
            Assert.Equal(count + 1, trainers.Trainers.Count());
            // The last events of the car's animation end the car's cut scene (run by the sequence).
            var car = UnityEngine.Object.FindObjectsOfType<CutScene>().Single(c => c.Id == "Car");
            car.SwitchToGameCamera();
            car.SceneEnd();
            game.Frames(1);
            Assert.False(runner.IsAnyScenarioRunning);
            Assert.Equal(balance - price.Amount, wallet.GetAmountOf(price.Type));
            // The rename is offered (the sequence's last step); the player declines it.
            var offer = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>().confirmWnd;
            Assert.Equal(GalraLio.MyGym.View.UI.ConfirmWnd.ConfirmTypes.Custom, offer.CurType);
            offer.Hide();
        }

        [Fact]
        public void TrainerWithTheExperienceForHisNextLevelIsLeveledUpFromHisOverheadIcon()
        {
            // A trainer gains experience with his clients; once it makes his next level,
            // his overhead icon offers the level-up, and a tap on it raises his level.
            var trainer = AnyTrainer();
            int level = trainer.level;
            for (int i = 0; i < 1000 && !trainer.canLevelUp; i++) trainer.AddExp(10);
            Assert.True(trainer.canLevelUp);
            game.Frames(2);

            var actor = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerGame>().GetCharacterActorBy(trainer.id);
            actor.overheadUIIcon.GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>().onClick.Invoke();
            game.Frames(2);
            Assert.Equal(level + 1, trainer.level);
        }

        [Fact]
        public void TrainerRenamedInItsInfoWindowTakesTheNewName()
        {
            var trainer = AnyTrainer();
            game.Get<GalraLio.MyGym.Core.Strange.Signals.WindowWithOptionsRequest>().Dispatch(
                new GalraLio.MyGym.View.UI.WindowTypes.TrainerInfoWindowType(), new GalraLio.MyGym.View.UI.Trainers.TrainerInfoWindowOptions(trainer));
            game.Frames(3);
            var card = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Trainers.Windows.TrainerInfoWindowViewModel>();
            Assert.Equal(trainer.name, card.NameOfPerson);

            // The name field's edit: the rename signal reaches the trainers' presenter.
            card.NameOfPerson = trainer.name + " Jr";
            Assert.Equal(card.NameOfPerson, trainer.name);
            game.Dispatch("WindowHideRequest");
        }

        [Fact]
        public void IdleTrainerEarningsAreClaimedOnce()
        {
            AnyTrainer();
            var idle = game.Get<LogicIdleTrainer>();
            var wallet = game.Get<IWallet>();

            // The game started an hour after the last save.
            idle.OnGameStarted(new GameStartedData(false, DateTime.UtcNow.AddHours(-1)));
            Assert.True(idle.RewardCoins > 0);
            int reward = idle.RewardCoins.Value;
            int coins = wallet.GetAmountOf(CurrencyType.Coins);

            // The window's claim: the reward is given as the window goes.
            idle.GiveReward(true);
            Assert.Equal(coins + reward, wallet.GetAmountOf(CurrencyType.Coins));
            idle.GiveReward(true);
            idle.GiveMultiplierReward();
            Assert.Equal(coins + reward, wallet.GetAmountOf(CurrencyType.Coins));
        }

        // Earnings left unclaimed are a delayed reward, paid at the next start from the save.
        [Fact]
        public void IdleTrainerEarningsLeftUnclaimedKeepTheirAmountInTheSave()
        {
            var rewarder = new RewarderSaveModel();
            rewarder.DelayRewards.Add("idle", new CurrencyRewardData(new Coins(20), null, false));
            var parser = new SaveParser();
            var saved = parser.FromJson(parser.ToJson(new SaveModel(new SerializationHeader(DateTime.UtcNow), new List<IComponentSave> { rewarder })));

            var data = (CurrencyRewardData)saved.Components.OfType<RewarderSaveModel>().Single().DelayRewards["idle"];
            Assert.Equal(20, ((Coins)data.Currency).Amount);
        }

        [Fact]
        public void WheelOfFortuneSpinAfterAnAdCreditsThePrize()
        {
            var wheel = game.Get<LogicWheelOfFortune>();
            wheel.ResetTimer();
            wheel.RandomizeItems();
            Assert.Equal(12, wheel.Items.Count);
            Assert.False(wheel.CanSpin());
            // The window offers a video (from the videos' start level, one level a time as a
            // level-up's listeners allow); watched to its end (a later frame), it gives a spin.
            var profile = game.Get<IPlayerProfileManager>();
            for (int i = 0; i < 10 && profile.level < GalraLio.MyGym.Data.DataTables.instance.RewardedVideoGlobalsConfig.StartLevel; i++)
                Record.Exception(() => profile.AddExperience(GalraLio.MyGym.Data.DataTables.instance.playerLevels[profile.level].exp));
            game.Get<WindowRequestSignal>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.WheelOfFortuneWindowType());
            game.Frames(2);
            var window = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.Windows.WheelOfFortune.WOFWindowViewModel>();
            Assert.True(window.BtnWatchAdEnable);
            window.WatchAd();
            Assert.False(wheel.CanSpin());
            game.Frames(2);
            Assert.True(wheel.CanSpin());

            // The window's spin turns its wheel, which stops on the logic's prize and credits it.
            int collected = System.Text.RegularExpressions.Regex.Matches(game.Output, "WheelOfFortune Collect").Count;
            window.Spin();
            for (int i = 0; i < 600 && wheel.SpinsMade == 0; i++) game.Frames(1);
            Assert.Equal(1, wheel.SpinsMade);
            Assert.True(window.ShowPrizeAnimation);
            Assert.Equal(collected + 1, System.Text.RegularExpressions.Regex.Matches(game.Output, "WheelOfFortune Collect").Count);
            window.OnPrizeReceived();
            game.Dispatch("WindowHideRequest");
            Assert.False(wheel.CanSpin());
        }

        /// <summary>Every spin of a fresh round used, each after its ad.</summary>
        private static void SpinAllAfterAds(LogicWheelOfFortune wheel)
        {
            wheel.ResetTimer();
            wheel.RandomizeItems();
            for (int i = 0; i < wheel.SpinsMax; i++)
            {
                wheel.IncViews();
                wheel.GiveRewardForSpin(wheel.Spin(), true);
            }
        }

        [Fact]
        public void WheelOfFortuneCooldownAfterTheLastSpinAndFreeSpins()
        {
            var wheel = game.Get<LogicWheelOfFortune>();
            SpinAllAfterAds(wheel);
            Assert.NotNull(wheel.Timer);
            Assert.False(wheel.IsTimerFinished);
            wheel.IncViews();
            Assert.False(wheel.CanSpin());

            // A free spin ignores the cooldown and is not counted.
            wheel.GiveFreeSpin();
            Assert.True(wheel.CanSpin());
            wheel.GiveRewardForSpin(wheel.Spin(), false);
            wheel.CompleteFreeSpin();
            Assert.Equal(wheel.SpinsMax, wheel.SpinsMade);
            Assert.False(wheel.CanSpin());
            wheel.ResetTimer();
        }

        [Fact]
        public void XmasGiftsArePlacedUnderTheTreeAndUnpackedForRewards()
        {
            var xmas = (XmasLogic)game.Get<IXmasLogic>();
            var wallet = game.Get<IWallet>();
            // The game's start gave today's gift.
            Assert.Contains(xmas.GetAvailableGifts(), gift => gift.IsDailyGift);

            ((IPersistent<XmasSaveModel>)xmas).Deserialize(new XmasSaveModel());
            xmas.OnFriendsGiftArrived(new Gift { SenderName = "Friend" });
            xmas.OnGiftPlaced(new GiftPlacingOptions { ViewId = 1 });
            Assert.Empty(xmas.GetAvailableGifts());
            Assert.Equal(1, xmas.GiftsToUnpackRemaining);

            // The first gift unpacked is 5 fit bucks.
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);
            xmas.GiveGiftReward();
            Assert.Equal(bucks + 5, wallet.GetAmountOf(CurrencyType.FitBucks));
            Assert.Equal(0, xmas.GiftsToUnpackRemaining);
            xmas.GiveGiftReward();
            Assert.Equal(bucks + 5, wallet.GetAmountOf(CurrencyType.FitBucks));

            // The second is an event currency.
            xmas.OnFriendsGiftArrived(new Gift());
            xmas.OnGiftPlaced(new GiftPlacingOptions { ViewId = 2 });
            xmas.GiveGiftReward();
            Assert.Equal(3, wallet.GetAmountOf(CurrencyType.Xmas18Candies));
        }

        // The unpack window (the tree's tap in the unpack phase opens it) hides the HUD while it is
        // open and gives it back as it was when it closes.
        [Fact]
        public void XmasGiftWindowHidesTheHudUntilItCloses()
        {
            var hud = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.HUD.HUD>();
            var before = hud.Mode;
            Assert.NotEqual(GalraLio.MyGym.View.UI.HUD.HUDMode.None, before);
            game.Get<WindowRequestSignal>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.ChristmasGift());
            game.Frames(2);
            Assert.Equal(GalraLio.MyGym.View.UI.HUD.HUDMode.None, hud.Mode);
            game.Dispatch("WindowHideRequest");
            game.Frames(2);
            Assert.Equal(before, hud.Mode);
        }

        [Fact]
        public void XmasTreeFollowsTheEventTimeline()
        {
            var timeline = game.Get<XmasTimeline>();
            var tree = game.Get<TreeHandlerProvider>();
            var clock = timeline.DateTime;
            var moment = new FixedClock();
            try
            {
                timeline.DateTime = moment;
                moment.Now = timeline.Config.StartOfChristmasEvent.AddDays(-1);
                Assert.IsType<WhenEventIsNotYetStartedHandler>(tree.GetHandler());
                Assert.False(timeline.ItsTimeToModifyQuestsRewards);

                // In the event, below the level to take part (a new player's level).
                moment.Now = timeline.Config.StartOfChristmasEvent.AddDays(1);
                Assert.True(timeline.ItsTimeToReceiveGifts && !timeline.ItsTimeToUnpackGifts);
                Assert.IsType<WhenLevelIsTooLow>(tree.GetHandler());

                moment.Now = timeline.Config.SoftEndOfEvent.AddHours(1);
                Assert.True(timeline.ItsTimeToUnpackGifts && !timeline.ItsTimeToReceiveGifts);

                moment.Now = timeline.Config.HardEndOfEvent.AddHours(1);
                Assert.IsType<WhenEventIsOverHandler>(tree.GetHandler());
                Assert.False(timeline.ItsTimeToShowXmasTreeAndSanta);
            }
            finally
            {
                timeline.DateTime = clock;
            }
        }

        // The remote config (GameFixture.RemoteConfig) moves the event's hard end a
        // week past the local default's (14 January): the game's ApplyFetchedConfigsCommand filled
        // the Xmas config from it, so on the 15th gifts are still unpacked.
        [Fact]
        public void XmasPhasesMovedInTheRemoteConfigOverrideTheLocalOnes()
        {
            var timeline = game.Get<XmasTimeline>();
            Assert.Equal(new DateTime(2027, 1, 21), timeline.Config.HardEndOfEvent);
            var clock = timeline.DateTime;
            try
            {
                timeline.DateTime = new FixedClock { Now = new DateTime(2027, 1, 15) };
                Assert.True(timeline.ItsTimeToUnpackGifts);
                Assert.False(timeline.ItsTimeToReceiveGifts);
            }
            finally
            {
                timeline.DateTime = clock;
            }
        }

        [Fact]
        public void XmasShopSellsForEventCurrencies()
        {
            var shop = game.Get<ShoppingProvider>().GetShop(XmasConfig.Xmas);
            var items = shop.GetItems<GalraLio.MyGym.Logic.Shop.Items.DecorShopItem>();
            Assert.NotEmpty(items);
            var types = items.SelectMany(item => item.Price.Currencies).Select(c => c.Type).ToList();
            Assert.Contains(CurrencyType.Xmas18Candies, types);
            Assert.All(types, type => Assert.Contains(type, new[] { CurrencyType.Xmas18Candies, CurrencyType.Xmas18Toys, CurrencyType.Xmas18Snowflakes }));
        }

        /// <summary>A request of the game, answered as the frames run.</summary>
        private T Answer<T>(System.Threading.Tasks.Task<T> request)
        {
            for (int i = 0; i < 600 && !request.IsCompleted; i++) game.Frames(1);
            Assert.True(request.IsCompleted, "no answer");
            return request.Result;
        }

        [Fact]
        public void XmasGiftToAFriendOncePerDay()
        {
            // A friend: another player registered with the server.
            string friendClient = Guid.NewGuid().ToString("N").Substring(0, 24);
            // The server's address, as the game reads it from its network settings.
            using var http = new HttpClient { BaseAddress = new Uri(game.Get<NetworkSettings>().Data.bootHost) };
            var login = http.PostAsync("/api/login/" + friendClient, new StringContent("{}")).Result;
            string friendProfile = (string)JObject.Parse(login.Content.ReadAsStringAsync().Result).SelectToken("..profile_id");
            var friend = new Player(new FriendInfo { profileId = friendProfile, name = "Friend", isFriend = true });

            var api = game.Get<IXmasServerApi>();
            var can = Answer(api.CanGiveGiftToFriend(friend));
            Assert.True(can.IsOk);
            Assert.Equal(CanGiveGiftStatus.CanGive, can.Result.CanGiveGift);

            Assert.True(Answer(api.GiveGiftToFriend(friend)).IsOk);
            Assert.Equal(CanGiveGiftStatus.AlreadyGivenToday, Answer(api.CanGiveGiftToFriend(friend)).Result.CanGiveGift);
            Assert.False(Answer(api.GiveGiftToFriend(friend)).IsOk);

            // The friend's mailbox holds the gift.
            var mail = http.GetStringAsync("/api/mailbox/" + friendClient).Result;
            Assert.Contains("ChristmasGift", mail);
        }

        [Fact]
        public void PauseSchedulesTheRemindersAndResumeClearsThem()
        {
            var wheel = game.Get<LogicWheelOfFortune>();
            SpinAllAfterAds(wheel);
            // A frame makes the engine's context current, as on the Player's thread: the save on
            // pause posts to the server in an async method, whose end the runner's context would
            // wait for while no frame runs.
            game.Frames(1);
            // The device's notification manager, behind the game's UnifiedNotificationsService.
            var device = (UnifiedNotifications.Private.DesktopNotificationsServiceManager)typeof(UnifiedNotifications.UnifiedNotificationsService)
                .GetProperty("manager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            int from = game.Output.Length;
            try
            {
                game.Dispatch("ApplicationPausedSignal", "true");
                string scheduled = game.Output.Substring(from);
                Assert.Contains("[Notifications] scheduled WheelOfFortuneAvailable", scheduled);
                Assert.Contains("[Notifications] scheduled DailyActive", scheduled);
                // A reminder reads its text, not its id.
                Assert.DoesNotContain(" - WheelOfFortuneAvailable", scheduled);
                Assert.Contains("WheelOfFortuneAvailable", device.PendingIds);
            }
            finally
            {
                game.Dispatch("ApplicationPausedSignal", "false");
                wheel.ResetTimer();
            }
            Assert.Empty(device.PendingIds);
        }

        [Fact]
        public void SpendingIsSentToAnalytics()
        {
            var profile = game.Get<IPlayerProfileManager>();
            game.Get<IWallet>().Add(new Coins(7));
            int from = game.Output.Length;
            Assert.True(profile.SpendMoney(new GalraLio.MyGym.Logic.Shop.Items.ItemPrice(new Coins(7), 0), new GalraLio.MyGym.Core.Analytics.SpendingInfo("Test", "Item")));
            // The spending router hands it to the analytics platforms (Firebase's log here).
            Assert.Matches("spend_virtual_currency.*Coins.*7", game.Output.Substring(from));
        }

        // A visitor comes in and is selected (the character presenter); its person panel's
        // assign button remembers it and opens the trainers' list, whose assign button hands it to
        // a hired trainer: it becomes the trainer's client and trains with him.
        [Fact]
        public void VisitorAssignedFromItsPanelBecomesTheTrainersClient()
        {
            var trainer = AnyTrainer();
            var trainers = game.Get<LogicTrainers>();
            var persons = game.Get<IPersonManager>();
            var presenter = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerGame>();
            var gui = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>();
            var before = persons.persons.Keys.ToList();
            game.Get<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().Get(RoomType.Club).Spawn(Person.EntranceMode.ImmediateEntranceFast);
            var visitor = persons.persons.Values.OfType<PersonVisitor>().Single(v => !before.Contains(v.id));
            for (int i = 0; i < 600 && visitor.state != GalraLio.MyGym.Data.Person.PersonState.Idle; i++) game.Frames(1);
            int clients = trainer.clients.Count(c => c.assigned);

            Assert.True(presenter.SelectCharacter(visitor.id));
            gui.hud.personPanel.visitor.OnAssignTrainer();
            Assert.Same(visitor, trainers.VisitorToAssign);
            var row = gui.trainers.list.items[trainers.Trainers.ToList().IndexOf(trainer)];
            row.genericView.GetComponent<UnityEngine.UI.Button>("btnAssign").onClick.Invoke();
            game.Frames(2);

            Assert.Null(trainers.VisitorToAssign);
            Assert.Equal(clients + 1, trainer.clients.Count(c => c.assigned));
            var client = trainer.clients.Last(c => c.assigned).client;
            Assert.Equal(visitor.id, client.id);
            Assert.True(trainer.IsTrainingClient(client.id));
            gui.trainers.Hide();
            game.FinishTutorials();
        }
    }
}
