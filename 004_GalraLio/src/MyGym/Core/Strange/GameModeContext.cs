using strange.extensions.implicitBind;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.Strange.Commands;
using GalraLio.MyGym.Core.Strange.Commands.Shop;
using GalraLio.MyGym.Core.Strange.Commands.Startup;
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Achievements.Facade;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logics;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.GlobalView;
using GalraLio.MyGym.View.UI.HUD.Repair;
using ICoroutineProvider = GalraLio.MyGym.Core.Strange.ICoroutineProvider;
using GalraLio.MyGym.View.UI.GlobalView.Zones;
namespace GalraLio.MyGym.Core.Strange {
    public class GameModeContext : MVCSContext {
        private readonly GameModeRoot root;
        /// <summary>
        /// MANUAL_MAPPING defers binding until mapBindings runs from Start, so Awake constructs the
        /// context before any injection happens.
        /// </summary>
        public GameModeContext(GameModeRoot view) : base(view, ContextStartupFlags.MANUAL_MAPPING) {
            root = view;
        }
        protected override void mapBindings() {
            // Implicit scanning only covers these three namespaces; annotated classes elsewhere
            // are not bound by it.
            implicitBinder.ScanForAnnotatedClasses("GalraLio.MyGym.Core.Strange", "GalraLio.MyGym.Data.Leaderboards", "GalraLio.MyGym.View.UI.GlobalView.Zones");
            commandBinder.Bind<GameModeContextRemoved>();
            injectionBinder.Bind<LogicUltimateShop>().ToSingleton();
            injectionBinder.Bind<Logic.Quests.Facade.LogicQuests>().ToSingleton();
            injectionBinder.Bind<LogicSportsmen>().ToSingleton();
            injectionBinder.Bind<FacebookBonusListener>().ToSingleton();

            // One LogicShop instance serves both bindings, so bank purchases and direct LogicShop
            // injections share state.
            injectionBinder.Bind<IShopPurchaseProtocol<BankShopItem>>().Bind<LogicShop>().ToValue(new LogicShop());
            injectionBinder.Bind<LogicRankAchievements>().ToSingleton();
            injectionBinder.Bind<LogicTrainers>().ToSingleton();

            injectionBinder.Bind<Messaging>().ToSingleton();
            // Named "Game", so injection points must request this name to receive the scheduler.
            injectionBinder.Bind<SignalScheduler>().To<GameSignalsScheduler>().ToSingleton().ToName("Game");
            injectionBinder.Bind<RefreshMessages>().ToSingleton();
            injectionBinder.Bind<SwitchGlobalViewSignal>().ToSingleton();
            injectionBinder.Bind<SocialEventsRouter>().ToSingleton();

            injectionBinder.Bind<FixHelpRequested>().ToSingleton();
            injectionBinder.Bind<FixHelpProvided>().ToSingleton();
            injectionBinder.Bind<FixHelpRequestShared>().ToSingleton();

            // Each zone gets its own provider, looked up by its GameZone name; adding a zone needs
            // a matching binding here.
            injectionBinder.Bind<ZoneInfoProvider>().To<JuiceBarZoneInfoProvider>().ToName(GameZone.JuiceBar).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<GymZoneInfoProvider>().ToName(GameZone.Gym).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<SportAgencyZoneInfoProvider>().ToName(GameZone.SportAgency).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<SportClubZoneInfoProvider>().ToName(GameZone.ProSportClub).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<StorageZoneInfoProvider>().ToName(GameZone.Storage).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<HqZoneInfoProvider>().ToName(GameZone.Hq).ToSingleton();
            injectionBinder.Bind<GlobalViewData>().To<GlobalViewData>().ToSingleton();
            // Not a singleton, so every injection of IRoomActivator or RoomActivator gets a fresh
            // instance.
            injectionBinder.Bind<IRoomActivator>().To<RoomActivator>();
            injectionBinder.Bind<RoomActivator>().To<RoomActivator>();
            // The scene root itself supplies coroutines, so scheduled work stops when the root
            // object is destroyed.
            injectionBinder.Bind<ICoroutineProvider>().To<GameModeRoot>().ToValue(root);
            
            // LogicGuard is reachable both as itself and as IPersistentsProvider.
            injectionBinder.Bind<IPersistentsProvider>().Bind<LogicGuard>().To<LogicGuard>().ToSingleton();

            injectionBinder.Bind<LogicJuiceBar>().ToSingleton();
            injectionBinder.Bind<RepairStepSignal>().ToSingleton();

            // Order matters: logic and presenters are paired before standalone components start,
            // and loading begins one frame later.
            commandBinder.Bind<GameSceneStartedSignal>()
                         .To<InitLogicPresenterPairsCommand>()
                         .To<InitStandaloneLogicComponentsCommand>()
                         .To<WaitFrameCommand>()
                         .To<StartLoadingCommand>()
                         .InSequence();
            
            // The player is moved to the club before the purchase is attempted.
            commandBinder.Bind<TryToBuyDecorOrEquipSignal>()
                         .To<TransferToClubCommand>()
                         .To<TryToBuyItemCommand>()
                         .InSequence();
            
            // Sport equipment moves the player to the sport club instead of the regular club.
            commandBinder.Bind<TryToBuySportEquipSignal>()
                         .To<TransferToSportClubCommand>()
                         .To<TryToBuyItemCommand>()
                         .InSequence();
            
            commandBinder.Bind<TryToBuyInteriorSignal>()
                         .To<TransferToClubCommand>()
                         .To<TryToBuyInteriorCommand>()
                         .InSequence();
            
            commandBinder.Bind<TryToBuySportResourceSignal>().To<TryToBuySportResourceCommand>();
            commandBinder.Bind<TryToSkipSportResourceSignal>().To<TryToSkipSportResourceCommand>();
            commandBinder.Bind<TryToBuyBankItemSignal>().To<TryToBuyBankItemCommand>();
            commandBinder.Bind<SwitchGlobalViewSignal>().To<SetHudGlobalViewModeCommand>();
            commandBinder.Bind<ReadyForSocialLogin>().To<LoginToSocialNetworksCommand>();

            // Any mode other than MainGame takes the demo branch.
            if (PersistentCore.gameMode == GameMode.MainGame) {
                // These services exist only in full play; demo-mode code that injects them finds
                // no binding.
                injectionBinder.Bind<LogicSportShop>().ToSingleton();
                injectionBinder.Bind<Logic.SportAgency.Facade.LogicSportAgency>().ToSingleton();
                injectionBinder.Bind<SportLaneQuestLogic>().ToSingleton();
                injectionBinder.Bind<SportsmanTrainingLogic>().ToSingleton();
                injectionBinder.Bind<Logic.Notifications.LogicNotifications>().ToSingleton();
                injectionBinder.Bind<StyleWindowLogic>().ToSingleton();
                injectionBinder.Bind<LogicWheelOfFortune>().ToSingleton();
                injectionBinder.Bind<KiipOffersLogic>().ToSingleton();

                injectionBinder.Bind<IPersonManager>().Bind<ILogicPersonManager>().ToValue(new LogicPersonManagerGame());
                injectionBinder.Bind<IPlayerProfileManager>().Bind<ILogicPlayerProfile>().ToValue(new LogicPlayerProfileGame());
                // In full play, equipment and room managers also serve as purchase protocols for
                // estate and interior shop items; the demo versions are not bound for that.
                injectionBinder.Bind<IEquipmentManager>().Bind<GalraLio.MyGym.Logic.Estate.Facade.ILogicEquipmentManager>().Bind<IShopPurchaseProtocol<EstateShopItem>>().ToValue(new GalraLio.MyGym.Logic.Estate.Facade.LogicEquipmentManagerGame());
                injectionBinder.Bind<IRoomManager>().Bind<GalraLio.MyGym.Logic.Rooms.Facade.ILogicRoomManager>().Bind<IShopPurchaseProtocol<InteriorShopItem>>().ToValue(new GalraLio.MyGym.Logic.Rooms.Facade.LogicRoomManagerGame());
            } else {
                injectionBinder.Bind<IPersonManager>().Bind<ILogicPersonManager>().ToValue(new LogicPersonManagerDemo());
                injectionBinder.Bind<IPlayerProfileManager>().Bind<ILogicPlayerProfile>().ToValue(new LogicPlayerProfileDemo());
                injectionBinder.Bind<IEquipmentManager>().Bind<Logic.Estate.Facade.ILogicEquipmentManager>().ToValue(new GalraLio.MyGym.Logic.Estate.Facade.LogicEquipmentManagerDemo());
                injectionBinder.Bind<IRoomManager>().Bind<Logic.Rooms.Facade.ILogicRoomManager>().ToValue(new GalraLio.MyGym.Logic.Rooms.Facade.LogicRoomManagerDemo());
            }

            // Signals dispatched by this scene's logic whose commands use it.
            commandBinder.Bind<LevelUpSignal>().To<Commands.Game.ShowLevelUpWindowComand>();
            commandBinder.Bind<ExerciseSkipRequested>().To<Commands.Game.Person.SkipExerciseCommand>();
            commandBinder.Bind<TryToBuyInAppItem>().To<TryToBuyInAppItemCommand>();

            // A visit to another gym reads this scene's profile before the scene is unloaded; the
            // scene is then loaded again in demo mode.
            commandBinder.Bind<SwitchToAnotherGym>()
                         .To<ShowSplashCommand>()
                         .To<MyGym.Strange.Commands.Technical.Reloading.CloseWindowsCommand>()
                         .To<MyGym.Strange.Commands.Technical.Reloading.LoadAndCheckAnotherGymCommand>()
                         .To<MyGym.Strange.Commands.Technical.Reloading.SwitchToDemoModeCommand>()
                         .To<MyGym.Strange.Commands.Technical.Reloading.UnloadMainSceneCommand>()
                         .To<StartMainSceneLoading>()
                         .InSequence();

            // The add-ons' tutorial folders are registered anew with each game scene.
            injectionBinder.Bind<Logic.Scenarios.Tutorial.ITutorialsProvider>().Bind<Logic.Scenarios.Tutorial.ICutScenesProvider>()
                           .To<Logic.Scenarios.Tutorial.ResourcesScenarioProvider>().ToSingleton();

            // Each add-on binds its game-scene components after the game's own; the holder comes
            // from the application context.
            foreach (var installer in injectionBinder.GetInstance<Modules.GameContextInstallersHolder>().Installers) {
                injectionBinder.injector.Inject(installer, false);
                installer.ExecuteAfterBind(injectionBinder, commandBinder);
            }
        }
    }
}
