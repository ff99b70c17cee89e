using System;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;
using HedgehogTeam.EasyTouch;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// Shop and gym building: equipment, sport resources, interiors, room
    /// expansion, storage and the style window, through the signals the shop's view models
    /// dispatch and the facades the presenters call.
    /// </summary>
    [Collection("Game")]
    public class GymBuildingTests
    {
        private readonly GameFixture game;

        public GymBuildingTests(GameFixture game)
        {
            this.game = game;
        }

        private IWallet Wallet => game.Get<IWallet>();

        private IPlayerProfileManager Profile => game.Get<IPlayerProfileManager>();

        private void Give(ICurrency currency)
        {
            Profile.AddPriceAsReward(new ItemPrice(currency), new SpendingInfo("Test", "Test"), false);
        }

        /// <summary>
        /// The player's level raised one level a time: a level-up's listeners stop at the first
        /// that needs a scene object this build has not (the ads' preload), so each call takes one.
        /// </summary>
        private void LevelUpTo(int level)
        {
            for (int i = 0; i < 10 && Profile.level < level; i++)
                Record.Exception(() => Profile.AddExperience(DataTables.instance.playerLevels[Profile.level].exp));
            Assert.True(Profile.level >= level);
        }

        /// <summary>
        /// The unlock window of a locked room (the juice bar's, as its HUD button shows
        /// it; no picture of the room is here) takes the room's title and price, and its unlock
        /// button asks for that room's unlock.
        /// </summary>
        [Fact]
        public void TheUnlockWindowTakesTheLockedRoomAndItsButtonAsksForItsUnlock()
        {
            var presenter = UnityEngine.Object.FindObjectOfType<BasePresenter>();
            var view = new GameObject("Unlock").AddComponent<GalraLio.MyGym.View.UI.UnlockWindow.UnlockWindowViewModel>();
            game.Get<IInjectionBinder>().injector.Inject(view, false);
            try
            {
                var asked = new System.Collections.Generic.List<RoomType>();
                view.SetData(new GalraLio.MyGym.View.UI.Quests.GymUnlockViewData(RoomType.JuiceBar, "Juice bar", "Unlock it", new Cost(Cost.CostType.CoinsOnly, 100), presenter.playerProfileInteractionProvider),
                    room =>
                    {
                        asked.Add(room);
                        return System.Threading.Tasks.Task.FromResult(true);
                    });
                Assert.Equal("Juice bar", view.Title);
                view.OnUnlockClick();
                Assert.Equal(new[] { RoomType.JuiceBar }, asked);
            }
            finally
            {
                UnityEngine.Object.Destroy(view.gameObject);
            }
        }

        /// <summary>
        /// The buy of the shop's equipment card (as the player taps it) takes the camera
        /// to the Club, the equipment presenter shows the item's actor in a free cell there, and
        /// the placement panel's confirm pays the price and builds the machine where the preview
        /// stood (its assembly starts).
        /// </summary>
        [Fact]
        public void BoughtEquipmentIsPreviewedInTheClubThenPlacedAndPaid()
        {
            Give(10000.Of<Coins>());
            var item = game.Get<ShoppingProvider>().DefaultShop.GetItems<EquipShopItem>()
                .First(i => i.Estate.levelRequirement <= Profile.level && i.Price.IsCoinsOnly() && i.Price.Coins().Amount > 0);
            var equipment = game.Get<IEquipmentManager>();
            var before = equipment.Equipments.Keys.ToList();

            game.Get<WindowRequestSignal>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.XShop());
            game.Frames(10);
            game.Dispatch("ShopWindowViewModel.ShowEquipment");
            var cards = UnityEngine.Object.FindObjectOfType<ShopWindowViewModel>().CurrentItems;
            int card = cards.IndexOf(cards.OfType<EquipmentShopItemViewModel>().Single(c => c.Data == item));
            game.Dispatch("ShopWindowViewModel.CurrentItems[" + card + "].OnBuyClicked");
            game.Frames(30);

            var presenter = UnityEngine.Object.FindObjectOfType<BasePresenter>();
            Assert.Equal("Club", presenter.clubInteractionProvider.activeRoomName);
            var preview = UnityEngine.Object.FindObjectsOfType<EquipmentActor>()
                .SingleOrDefault(a => ((IEquipmentActor)a).id == EquipmentData.InvalidId && a.equipmentInfo?.estateType.id == item.Estate.id);
            Assert.NotNull(preview);
            var place = ((IEquipmentActor)preview).placement;
            Assert.True(place.Position.IsValid);
            int coins = Wallet.GetAmountOf(CurrencyType.Coins);

            UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon>().onConfirmClick.Invoke();
            game.Frames(2);

            Assert.Equal(coins - item.Price.Coins().Amount, Wallet.GetAmountOf(CurrencyType.Coins));
            var built = equipment.Equipments.Values.Single(e => !before.Contains(e.id));
            Assert.Equal(item.Estate.id, built.estateType.id);
            Assert.Equal(place, built.placement);
            Assert.Equal(EquipmentState.Assembling, built.state);
            Assert.Null(equipment.ItemToBuy);
        }

        /// <summary>
        /// The sport equipment card's signal moves the camera to the sport club, the
        /// equipment presenter previews the locked slot of that equipment (the Club's, where the
        /// logic looks), and the placement panel's confirm pays its coins and sport resources and
        /// unlocks the slot.
        /// </summary>
        [Fact]
        public void BoughtSportEquipmentUnlocksItsSlotForItsPrice()
        {
            var item = game.Get<ShoppingProvider>().DefaultShop.GetItems<SportEquipShopItem>().First();
            var sportClub = game.Get<IRoomManager>().Get(RoomType.SportClub);
            LevelUpTo(Math.Max(item.Price.Level, sportClub.GetNextExpandLevel()));
            Give(10000.Of<Coins>());
            // The sport club is opened first, as the player does before its shop.
            if (sportClub.ExpandLevel == 0) game.UnlockThroughItsIcons(RoomType.SportClub);
            // The sport club's opening starts its tutorial.
            game.FinishTutorials();
            foreach (var resource in item.Price.Resources)
                Profile.AddResource(resource.Type, resource.Amount, new SpendingInfo("Test", "Test"), true);
            var equipment = game.Get<IEquipmentManager>();
            var slot = equipment.Equipments.Values.Single(e => e.isStatic && e.estateType.id == item.Id);
            Assert.True(slot.isLocked);
            var rooms = UnityEngine.Object.FindObjectOfType<BasePresenter>().clubInteractionProvider;

            // The windows the levels brought closed, as the player does before the shop, and the
            // camera's last move ended (the camera takes no other move while one runs).
            game.Dispatch("WindowHideRequest");
            game.Frames(30);
            game.Get<TryToBuySportEquipSignal>().Dispatch(item);
            // The camera goes to the sport club, whose trigger volume takes its pivot in.
            for (int i = 0; i < 300 && rooms.activeRoomName != "SportClub"; i++) game.Frames(1);
            game.Frames(2);

            Assert.Equal("SportClub", rooms.activeRoomName);
            Assert.Same(item, equipment.ItemToBuy);
            var storage = game.Get<IStorage>();
            var held = item.Price.Resources.ToDictionary(r => r.Type, r => storage.GetResourcesCount(r.Type));
            int coins = Wallet.GetAmountOf(CurrencyType.Coins);
            UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon>().onConfirmClick.Invoke();
            game.Frames(2);
            // Back to the Club, as the camera leaves the sport club for it (once the windows are
            // closed and the camera's move there has ended).
            game.Dispatch("WindowHideRequest");
            game.Frames(60);
            rooms.TransitionToRoomRequest("Club");
            for (int i = 0; i < 300 && rooms.activeRoomName != "Club"; i++) game.Frames(1);
            Assert.Equal("Club", rooms.activeRoomName);

            Assert.False(slot.isLocked);
            Assert.Equal(coins - item.Price.Coins().Amount, Wallet.GetAmountOf(CurrencyType.Coins));
            foreach (var resource in item.Price.Resources)
                Assert.Equal(held[resource.Type] - resource.Amount, storage.GetResourcesCount(resource.Type));
            Assert.Null(equipment.ItemToBuy);
        }

        /// <summary>
        /// A machine bought with a confirmed purchase is built: its assembly, within the ads'
        /// threshold, is skipped for a rewarded video (from the ads' skip level)
        /// through the skippable the presenter hands the skip panel (the style reward's popup
        /// that follows has no view in this scene), and the upgrade waits for its level, then
        /// raises the tier for coins.
        /// </summary>
        [Fact]
        public void EquipmentAssemblySkipsForAnAdWatchedAndUpgradesAtItsLevel()
        {
            Give(10000.Of<Coins>());
            Give(100.Of<FitBucks>());
            LevelUpTo(DataTables.instance.AdvertisementBalance.skipsStartLevel);
            var equipment = game.Get<IEquipmentManager>();
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(2, new EquipmentPlacement(new RoomCoordinates(1, 1), 0));
            var machine = equipment.FindEquipmentById(id);
            Assert.Equal(EquipmentState.Assembling, machine.state);

            // A new period of the ads' views (earlier tests may have used this one's up).
            GalraLio.MyGym.Core.Advertisements.Advertisements.instance.data.videoWatchedCount = 0;
            int bucks = Wallet.GetAmountOf(CurrencyType.FitBucks);
            machine.Skippable.TrySkipAsync(null);
            // The ad is on screen; watched to its end (a later frame), it skips the assembly.
            Assert.Equal(EquipmentState.Assembling, machine.state);
            game.Frames(2);

            Assert.Equal(EquipmentState.Idle, machine.state);
            Assert.Equal(bucks, Wallet.GetAmountOf(CurrencyType.FitBucks));

            var next = DataTables.instance.equipmentUpgrades[new EquipmentUpgradeInfo.Key(2, 1)];
            if (Profile.level < next.unlockLevel)
            {
                Assert.False(equipment.UpgradeEquipment(id, false));
                Assert.Equal(0, machine.upgradeLevel);
                LevelUpTo(next.unlockLevel);
            }
            int coins = Wallet.GetAmountOf(CurrencyType.Coins);

            Assert.True(equipment.UpgradeEquipment(id, false));

            Assert.Equal(1, machine.upgradeLevel);
            Assert.Equal(coins - next.costAmount, Wallet.GetAmountOf(CurrencyType.Coins));
        }

        /// <summary>
        /// The first new machine of type 3 takes the skip delivery tutorial's own
        /// skip pricing (no skip for an ad); a second one built in the same session keeps the
        /// assembly's skip settings.
        /// </summary>
        [Fact]
        public void OnlyTheFirstNewMachineOfTheSkipDeliveryTutorialsTypeTakesItsPricing()
        {
            var equipment = game.Get<IEquipmentManager>();
            ((EquipmentManagerBase)equipment).CreateEquipment(3, new EquipmentPlacement(new RoomCoordinates(2, 1), 0));
            game.FinishTutorials();
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(3, new EquipmentPlacement(new RoomCoordinates(3, 1), 0));
            game.FinishTutorials();

            Assert.Same(equipment.AssemblySkipSettings, equipment.FindEquipmentById(id).SkipSettings);
        }

        /// <summary>
        /// As the player taps a machine: while it assembles, the HUD's skip panel
        /// ends its timer and goes; idle, the HUD's exercise selector comes
        /// with the machine's exercises and its upgrade badge; the badge opens the upgrade window,
        /// whose button raises the tier for coins.
        /// </summary>
        [Fact]
        public void TappedIdleMachineShowsTheExerciseSelectorAndItsUpgrade()
        {
            var next = DataTables.instance.equipmentUpgrades[new EquipmentUpgradeInfo.Key(2, 1)];
            LevelUpTo(next.unlockLevel);
            Give(10000.Of<Coins>());
            Give(100.Of<FitBucks>());
            var equipment = game.Get<IEquipmentManager>();
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(2, new EquipmentPlacement(new RoomCoordinates(3, 1), 0));
            var machine = equipment.FindEquipmentById(id);
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var actor = UnityEngine.Object.FindObjectsOfType<EquipmentActor>().Single(a => ((IEquipmentActor)a).id == id);
            ((UnityEngine.EventSystems.IPointerClickHandler)actor).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            game.Frames(2);
            // The skip panel's button ends the machine's timer, and the panel goes.
            gui.hud.skipPanel.transform.Find("SkipBtn").GetComponent<Button>().onClick.Invoke();
            game.Frames(2);
            Assert.Equal(EquipmentState.Idle, machine.state);
            Assert.False(gui.hud.skipPanel.gameObject.activeSelf);
            // The skip selects the built machine; a tap on the floor lets it go.
            equipment.SelectEquipmentRequest(EquipmentData.InvalidId);
            game.Frames(2);
            var selector = gui.hud.exerciseSelectorPanel;
            Assert.False(selector.IsShown);
            try
            {
                ((UnityEngine.EventSystems.IPointerClickHandler)actor).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                game.Frames(2);

                Assert.True(selector.IsShown);
                Assert.True(selector.exercise1.gameObject.activeSelf);
                Assert.True(selector.upgradeIcon.gameObject.activeSelf);
                Assert.True(selector.upgradeIcon.genericView.transform.Find("UpgradeAvailable").gameObject.activeSelf);

                selector.genericView.GetComponent<Button>("upgrade").onClick.Invoke();
                game.Frames(2);
                Assert.True(gui.upgradeEquipment.isVisible);
                int coins = Wallet.GetAmountOf(CurrencyType.Coins);
                gui.upgradeEquipment.genericView.GetComponent<Button>("btnUpgrade").onClick.Invoke();
                game.Frames(2);

                Assert.Equal(1, machine.upgradeLevel);
                Assert.Equal(coins - next.costAmount, Wallet.GetAmountOf(CurrencyType.Coins));
            }
            finally
            {
                gui.upgradeEquipment.Hide();
                equipment.SelectEquipmentRequest(EquipmentData.InvalidId);
                game.Frames(2);
            }
        }

        /// <summary>
        /// Two sliding panels side by side whose hide event has no call set up (as the editor
        /// leaves it): the second one shown hides the first, which goes off.
        /// </summary>
        [Fact]
        public void SlidingPanelWithNoHideCallGoesOffWhenItsSiblingShows()
        {
            var parent = new GameObject("Panels");
            try
            {
                var panels = new[] { "First", "Second" }.Select(name =>
                {
                    var panel = new GameObject(name).AddComponent<GalraLio.MyGym.View.UI.HUD.ExerciseSelector.ExerciseSelectorPanel>();
                    panel.transform.SetParent(parent.transform, false);
                    panel.onHide = new UnityEngine.Events.UnityEvent();
                    return panel;
                }).ToArray();
                game.Frames(1);
                panels[0].Show();
                panels[1].Show();

                Assert.True(panels[1].IsShown);
                Assert.False(panels[0].gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(parent);
            }
        }

        /// <summary>
        /// A move without the HUD's edit mode (its panels have no art here): a machine's actor
        /// set down on a free cell hands its placement to the equipment manager, which keeps it.
        /// </summary>
        [Fact]
        public void MovedMachineKeepsItsNewPlace()
        {
            var equipment = game.Get<IEquipmentManager>();
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(1, new EquipmentPlacement(new RoomCoordinates(0, 0), 0));
            IEquipmentActor actor = UnityEngine.Object.FindObjectsOfType<EquipmentActor>().Single(a => ((IEquipmentActor)a).id == id);
            var free = actor.roomConductor.FindFreeSpace(actor.size, GalraLio.MyGym.View.Rooms.FindPlacementOptions.None);
            Assert.True(free.Position.IsValid);
            Assert.NotEqual(free, equipment.FindEquipmentById(id).placement);

            actor.SetPlacement(free);

            Assert.Equal(free, equipment.FindEquipmentById(id).placement);
        }

        /// <summary>
        /// A machine a visitor is on the way to is taken into edit mode; the visitor's exercise is
        /// then cancelled: the machine is free again and stays in edit mode (only a start ends it).
        /// </summary>
        [Fact]
        public void CancelledPendingExerciseLeavesTheMachineInEditMode()
        {
            Give(100.Of<FitBucks>());
            var equipment = game.Get<IEquipmentManager>();
            var free = game.Get<IRoomManager>().GetView(RoomType.Club).RoomConductor.FindFreeSpace(new RoomCoordinates(1, 1), GalraLio.MyGym.View.Rooms.FindPlacementOptions.None);
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(1, free);
            var machine = equipment.FindEquipmentById(id);
            machine.Skippable.TrySkipAsync(null);
            game.Frames(2);
            equipment.SelectEquipmentRequest(EquipmentData.InvalidId);
            Assert.True(machine.SchedulePendingExercise());
            try
            {
                Assert.True(equipment.EditEquipmentRequest(id));

                Assert.True(machine.CancelPendingExercise());

                Assert.Equal(EquipmentState.Idle, machine.state);
                Assert.Equal(id, equipment.editingEquipmentId);
            }
            finally
            {
                machine.CancelPendingExercise();
                equipment.EditEquipmentRequest(EquipmentData.InvalidId);
                game.Frames(2);
            }
        }

        /// <summary>
        /// A repair given on a friend's machine (the signal their repair panel sends at 100 %) is
        /// reported to analytics as help provided, not as help requested.
        /// </summary>
        [Fact]
        public void HelpProvidedOnAFriendsMachineIsReportedAsProvided()
        {
            int from = game.Output.Length;

            game.Get<FixHelpProvided>().Dispatch(7);

            var output = game.Output.Substring(from);
            Assert.Contains("event Fix Help Provided {Equipment ID=7}", output);
            Assert.DoesNotContain("Fix Help Requested", output);
        }

        /// <summary>
        /// The search for a free place for a bought machine, from where the room view starts
        /// it (the room's far corner): with the Club's floor locked but for its first column, a
        /// one-cell machine is given a place in that column.
        /// </summary>
        [Fact]
        public void FreePlaceSearchFromTheFarCornerReachesTheFirstColumn()
        {
            var conductor = game.Get<IRoomManager>().GetView(RoomType.Club).RoomConductor;
            var size = conductor.RoomSize;
            var rest = new RoomCoordinates(size.x - 1, size.y);
            Assert.True(conductor.CheckUnlockedCellsMap(new RoomCoordinates(1, 0), rest));
            conductor.ChangeSectorAvailability(new RoomCoordinates(1, 0), rest, true);
            try
            {
                var free = conductor.FindFreeSpace(new RoomCoordinates(1, 1), new GalraLio.MyGym.View.Rooms.FindPlacementOptions { StartingSearchPosition = size });

                Assert.True(free.Position.IsValid);
                Assert.Equal(0, free.Position.x);
            }
            finally
            {
                conductor.ChangeSectorAvailability(new RoomCoordinates(1, 0), rest, false);
            }
        }

        /// <summary>
        /// The same search for a machine longer than the free part of the Club is deep (its back
        /// half locked): a 1x9 machine fits there only turned, and is given that turned place.
        /// </summary>
        [Fact]
        public void FreePlaceSearchTurnsAMachineThatFitsOnlyTurned()
        {
            var conductor = game.Get<IRoomManager>().GetView(RoomType.Club).RoomConductor;
            var size = conductor.RoomSize;
            var back = new RoomCoordinates(0, size.y / 2);
            var backSize = new RoomCoordinates(size.x, size.y - size.y / 2);
            Assert.True(conductor.CheckUnlockedCellsMap(back, backSize));
            conductor.ChangeSectorAvailability(back, backSize, true);
            try
            {
                var free = conductor.FindFreeSpace(new RoomCoordinates(1, size.y / 2 + 1), GalraLio.MyGym.View.Rooms.FindPlacementOptions.None);

                Assert.True(free.Position.IsValid);
                Assert.Equal(1, free.Heading);
            }
            finally
            {
                conductor.ChangeSectorAvailability(back, backSize, false);
            }
        }

        /// <summary>A sport resource is bought into storage, then its cooldown is skipped for bucks.</summary>
        [Fact]
        public void BuySportResourceThenSkipItsCooldownWithBucks()
        {
            Give(10000.Of<Coins>());
            Give(100.Of<FitBucks>());
            var shop = game.Get<ShoppingProvider>();
            var item = shop.DefaultShop.GetItems<SportResourceShopItem>().First();
            // A cooldown that another test's buy left running ended, so this buy starts its own.
            shop.RemoveTimerForItem(item);
            var card = new SportResourcesShopItemViewModel { Data = item };
            int count = item.Count, coins = Wallet.GetAmountOf(CurrencyType.Coins);

            game.Get<TryToBuySportResourceSignal>().Dispatch(card);
            game.Frames(2);

            Assert.Equal(count + 1, item.Count);
            Assert.Equal(coins - item.Price.Coins().Amount, Wallet.GetAmountOf(CurrencyType.Coins));
            Assert.NotNull(shop.GetTimerForItem(item));

            int bucks = Wallet.GetAmountOf(CurrencyType.FitBucks);
            int skipCost = item.SkipCost.FitBucks().Amount;
            game.Get<TryToSkipSportResourceSignal>().Dispatch(card);
            game.Frames(2);

            Assert.Null(shop.GetTimerForItem(item));
            Assert.Equal(bucks - skipCost, Wallet.GetAmountOf(CurrencyType.FitBucks));
        }

        /// <summary>
        /// As the player paints the Club's floor: the shop's customize button opens the
        /// customize window on its floor mode; a tap on the floor selects a tile, an unowned floor
        /// dragged out of the window's list onto it is offered, and the offer's confirm pays it once
        /// and lays it there. Owned, a tap on it lays it on another tapped tile with no offer and no
        /// charge. The walls tab the same with a wall paint on the Club's wall sectors (the
        /// selected one first). (The game counts no interior in the style points.)
        /// </summary>
        [Fact]
        public void FloorAndWallAreBoughtOnceThroughTheCustomizeWindowThenLaidForFree()
        {
            var floor = game.Get<ShoppingProvider>().DefaultShop.GetItems<FloorShopItem>()
                .First(f => !f.AlreadyBought && f.Price.IsCoinsOnly() && f.Price.Coins().Amount > 0);
            var wall = game.Get<ShoppingProvider>().DefaultShop.GetItems<WallShopItem>()
                .First(w => !w.AlreadyBought && w.Price.IsCoinsOnly() && w.Price.Coins().Amount > 0);
            LevelUpTo(Math.Max(floor.Price.Level, wall.Price.Level));
            Give(10000.Of<Coins>());
            var rooms = game.Get<IRoomManager>();
            var view = rooms.GetView(RoomType.Club);
            var modal = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Core.Strange.GlobalRoot>().GetComponentInChildren<GalraLio.MyGym.View.UI.ModalConfirmWindow>(true);
            game.Get<WindowRequestSignal>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.XShop());
            game.Frames(10);
            game.Dispatch("ShopWindowViewModel.Customize");
            game.Frames(30);
            try
            {
                var item = UnityEngine.Object.FindObjectsOfType<GalraLio.Shared.Views.UI.InteriorDraggable>().Single(d => d.ItemViewModel.Data == floor);
                var itemAt = (Vector2)item.transform.position;
                var tileAt = (Vector2)UnityEngine.Camera.main.WorldToScreenPoint(view.HomeFocusPosition);
                var tile = TapFloor(tileAt);
                int coins = Wallet.GetAmountOf(CurrencyType.Coins);

                DragOnto(tileAt);
                Assert.True(modal.isShown);
                game.Dispatch("ModalConfirmWindow.OnConfirmClick");
                game.Frames(2);

                Assert.Equal(coins - floor.Price.Coins().Amount, Wallet.GetAmountOf(CurrencyType.Coins));
                Assert.True(floor.AlreadyBought);
                Assert.Equal(floor.Id, FloorOf(tile));

                // The first tile of the Club's floor (the first block is never locked).
                var next = TapFloor(UnityEngine.Camera.main.WorldToScreenPoint(view.RoomObject.transform.TransformPoint(new Vector3(0.02f, 0f, 0.02f))));
                Assert.NotEqual(tile, next);
                TapItem();

                Assert.False(modal.isShown);
                Assert.Equal(floor.Id, FloorOf(next));
                Assert.Equal(coins - floor.Price.Coins().Amount, Wallet.GetAmountOf(CurrencyType.Coins));

                game.Dispatch("GymCustomizeViewModel.set_CurrentTab", "1");
                game.Frames(30);
                var walls = view.WallsBuilder;
                var sector = walls.SelectedSector;
                item = UnityEngine.Object.FindObjectsOfType<GalraLio.Shared.Views.UI.InteriorDraggable>().Single(d => d.ItemViewModel.Data == wall);
                itemAt = item.transform.position;
                var sectorAt = (Vector2)UnityEngine.Camera.main.WorldToScreenPoint(sector.transform.position);
                coins = Wallet.GetAmountOf(CurrencyType.Coins);
                // The offer refused first: the wall goes back to its own sprite, nothing is paid.
                var blank = sector.Sprite;
                DragOnto(sectorAt);
                Assert.True(modal.isShown);
                modal.OnCancelClick();
                game.Frames(2);
                Assert.Same(blank, sector.Sprite);
                Assert.Equal(coins, Wallet.GetAmountOf(CurrencyType.Coins));
                DragOnto(sectorAt);
                Assert.True(modal.isShown);
                game.Dispatch("ModalConfirmWindow.OnConfirmClick");
                game.Frames(2);

                Assert.Equal(coins - wall.Price.Coins().Amount, Wallet.GetAmountOf(CurrencyType.Coins));
                Assert.Equal(wall.Id, WallOf(sector));
                var other = walls.Sectors.First(s => s != sector && s.Id.Rotation == sector.Id.Rotation);
                game.Get<GalraLio.MyGym.View.Inputs.UserTappedOnScreen>().Dispatch(Touch(EasyTouch.EvtType.On_SimpleTap, UnityEngine.Camera.main.WorldToScreenPoint(other.transform.position)));
                Assert.Same(other, walls.SelectedSector);
                TapItem();

                Assert.False(modal.isShown);
                Assert.Equal(wall.Id, WallOf(other));
                Assert.Equal(coins - wall.Price.Coins().Amount, Wallet.GetAmountOf(CurrencyType.Coins));

                // The item out of the list sideways, onto the point, and let go.
                void DragOnto(Vector2 to)
                {
                    var drag = new Galralio.FairyChef.Controllers.Modes.DraggingUiElementMode(item, Touch(EasyTouch.EvtType.On_TouchStart, itemAt));
                    drag.OnDrag(Touch(EasyTouch.EvtType.On_Drag, itemAt + new Vector2(100, 0)));
                    drag.OnDrag(Touch(EasyTouch.EvtType.On_Drag, to));
                    drag.OnTouchUp(Touch(EasyTouch.EvtType.On_TouchUp, to));
                    game.Frames(2);
                }

                // A tap on the item in the list (pressed and let go where it is).
                void TapItem()
                {
                    new Galralio.FairyChef.Controllers.Modes.DraggingUiElementMode(item, Touch(EasyTouch.EvtType.On_TouchStart, itemAt))
                        .OnTouchUp(Touch(EasyTouch.EvtType.On_TouchUp, itemAt));
                    game.Frames(2);
                }
            }
            finally
            {
                if (modal.isShown) modal.OnCancelClick();
                game.Get<WindowHideRequest>().Dispatch();
                game.Frames(2);
            }

            // A tap on the floor, as the input sends it on; the tile the floor painter selected.
            RoomCoordinates TapFloor(Vector2 at)
            {
                game.Get<GalraLio.MyGym.View.Inputs.UserTappedOnScreen>().Dispatch(Touch(EasyTouch.EvtType.On_SimpleTap, at));
                return view.FloorPainter.SelectedTile;
            }

            Gesture Touch(EasyTouch.EvtType type, Vector2 at) => new Gesture { type = type, position = at };

            // The floor item the Club keeps (and saves) for a tile of its floor.
            int FloorOf(RoomCoordinates at)
            {
                var block = rooms.Get(RoomType.Club).Blocks.Single(b => b.Coordinates == view.GetBlockIndex(at));
                return block.Serialize().floorTiles[at.y % block.Size.y * block.Size.x + at.x % block.Size.x];
            }

            // The wall paint the Club keeps (and saves) for a sector of its walls.
            int WallOf(GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls.WallSector sector) =>
                rooms.Get(RoomType.Club).Blocks.Single(b => b.Coordinates == sector.Id.RoomBlock).Serialize().walls[sector.Id.SerializedValue()];
        }

        /// <summary>
        /// A floor builder of the Club's (on a canvas of its own) reset again after a tile was
        /// painted: the tile painted again is laid under the new floor root.
        /// </summary>
        [Fact]
        public void FloorBuilderResetAgainLaysATileAgainUnderItsNewRoot()
        {
            var view = game.Get<IRoomManager>().GetView(RoomType.Club);
            var canvas = new GameObject("FloorCanvas").AddComponent<Canvas>();
            try
            {
                var builder = new GalraLio.MyGym.View.Rooms.BlockGridRoom.FloorBuilder(canvas, view.RoomConductor, view.RoomObject.transform);
                var floor = new GalraLio.Shared.Utils.Identifiable<Sprite>(Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero));
                builder.Reset();
                builder.PaintTile(new RoomCoordinates(0, 0), floor);
                builder.Reset();
                builder.PaintTile(new RoomCoordinates(0, 0), floor);

                Assert.Same(floor.Thing, Assert.Single(builder.FloorParent.GetComponentsInChildren<Image>(true)).sprite);
            }
            finally
            {
                UnityEngine.Object.Destroy(canvas.gameObject);
            }
        }

        /// <summary>
        /// The call the rooms presenter makes when the player confirms an expand: the
        /// level gate holds it back, then the Club grows by a block for coins and a resource and
        /// its style rises.
        /// </summary>
        [Fact]
        public void ClubExpandsAtItsLevelForCoinsAndResources()
        {
            var rooms = game.Get<IRoomManager>();
            var club = rooms.Get(RoomType.Club);
            var block = new RoomCoordinates(2, 0).ToInt();
            if (Profile.level < club.GetNextExpandLevel())
            {
                Assert.Null(club.GetExpandCost());
                Assert.False(club.TryExpandRequest(block));
                LevelUpTo(club.GetNextExpandLevel());
            }

            Give(10000.Of<Coins>());
            var cost = club.GetExpandCost();
            foreach (var resource in cost.resources)
                Profile.AddResource(resource.Key, resource.Value, new SpendingInfo("Test", "Test"), true);
            int level = club.ExpandLevel, coins = Wallet.GetAmountOf(CurrencyType.Coins);
            int style = rooms.RoomCapacity.GetTotalStylePoints(RoomType.Club);

            Assert.True(club.TryExpandRequest(block));
            game.Frames(2);

            Assert.Equal(level + 1, club.ExpandLevel);
            Assert.Equal(coins - cost.value, Wallet.GetAmountOf(CurrencyType.Coins));
            Assert.True(rooms.RoomCapacity.GetTotalStylePoints(RoomType.Club) > style);
            Assert.False(club.TryExpandRequest(block));
        }

        /// <summary>
        /// The storage window's upgrade opens the upgrade window, whose buy button raises
        /// the capacity one step for its resources; opened again, its button buys that one step
        /// again, and only that (the player has bucks for more).
        /// </summary>
        [Fact]
        public void StorageUpgradeWindowBuysOneStepForItsResourcesEachTime()
        {
            var storage = game.Get<IStorage>();
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var profileView = UnityEngine.Object.FindObjectOfType<BasePresenter>().playerProfileInteractionProvider;
            Give(1000.Of<FitBucks>());
            for (int i = 0; i < 2; i++)
            {
                var cost = storage.CapacityUpgradeCost;
                foreach (var resource in cost.resources)
                    Profile.AddResource(resource.Key, resource.Value, new SpendingInfo("Test", "Test"), true);
                var held = cost.resources.ToDictionary(r => r.Key, r => storage.GetResourcesCount(r.Key));
                int next = storage.CapacityNext;

                profileView.WarnStorageIsFull(false);
                game.Frames(40);
                gui.buyWithResources.genericView.GetComponent<Button>("btnBuy").onClick.Invoke();
                game.Frames(2);

                Assert.Equal(next, storage.Capacity);
                foreach (var resource in cost.resources)
                    Assert.Equal(held[resource.Key] - resource.Value, storage.GetResourcesCount(resource.Key));
                gui.buyWithResources.Hide();
                gui.confirmWnd.Hide();
                game.Frames(2);
            }
        }

        /// <summary>
        /// A storage filled up to its capacity says that one more resource does not fit.
        /// </summary>
        [Fact]
        public void FullStorageDoesNotAcceptAnotherResource()
        {
            var storage = game.Get<IStorage>();
            var wrench = Storable.OfType<Wrench>();
            int room = storage.CapacityAvailable;
            Profile.AddResource(wrench, room, new SpendingInfo("Test", "Test"), true);
            try
            {
                Assert.True(storage.IsFull);

                Assert.False(storage.CanAcceptResourcesCompletely(new System.Collections.Generic.Dictionary<StorableType, int> { { wrench, 1 } }));
            }
            finally
            {
                storage.SpendResource(wrench, new SpendingInfo("Test", "Test"), room);
            }
        }

        /// <summary>
        /// The storage window (drawn from its prefab, no updates) asked for again while it is open
        /// is on screen once, not a second copy over the first.
        /// </summary>
        [Fact]
        public void StorageWindowAskedForAgainWhileOpenIsOnScreenOnce()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>();
            game.Dispatch("WindowRequestSignal", "Storage");
            game.Frames(5);
            game.Dispatch("WindowRequestSignal", "Storage");
            game.Frames(5);
            try
            {
                Assert.Single(UnityEngine.Object.FindObjectsOfType<GalraLio.MyGym.Logic.Storables.Views.StorageWindow>());
                Assert.IsType<GalraLio.MyGym.View.UI.WindowTypes.Storage>(gui.windows.GetCurrentType());
            }
            finally
            {
                game.Get<WindowHideRequest>().Dispatch();
                game.Frames(5);
            }
        }

        /// <summary>
        /// The style window request (as the visitor quests' style tip sends it) opens the
        /// Style window, and its view model reads the Club's style, size and decor.
        /// </summary>
        [Fact]
        public void StyleWindowShowsTheClubsStyleAndSize()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>();
            game.Get<WindowRequestSignal>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.Style());
            game.Frames(2);
            Assert.IsType<GalraLio.MyGym.View.UI.WindowTypes.Style>(((GalraLio.MyGym.View.UI.Base.IWindowTypeProvider)gui.windows.CurrentWindow).Type);
            game.Get<WindowHideRequest>().Dispatch();
            game.Frames(2);

            var rooms = game.Get<IRoomManager>();
            var window = new StyleWindowViewModel();
            game.Get<IInjectionBinder>().injector.Inject(window, false);

            window.Refresh();

            var capacity = rooms.RoomCapacity;
            Assert.Equal(capacity.GetStyleLevel(capacity.GetTotalStylePoints(RoomType.Club)), window.StyleLevel);
            Assert.Equal($"{capacity.GetNormalStylePoints(RoomType.Club)}/{capacity.GetNormalStylePointsMax(RoomType.Club)}", window.StyleValue);
            Assert.Equal(capacity.GetTotalExpandStylePoints(RoomType.Club), window.GymSizeStylePoints);
            Assert.True(window.GymSizeStylePoints > 0);
        }
    }
}
