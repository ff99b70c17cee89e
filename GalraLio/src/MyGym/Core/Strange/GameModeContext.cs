/*
 * Builds the game scene's dependency graph. GameModeRoot creates this context in Awake and calls
 * Start, and mapBindings then binds services, named zone providers, signals for each quest type
 * and the command sequences that run when the scene starts and loads. Most services are
 * singletons, so every consumer of a type shares one instance, and several interfaces are often
 * stacked on one binding so a single object answers to all of them. Game.IsInMainMode picks full
 * or demo implementations for a group of services. The add-on installers run last, after every
 * binding made here. GameModeRoot's Start dispatches GameSceneStartedSignal, which runs the first
 * sequence bound below.
 */
using strange.extensions.implicitBind;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Social;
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
    /// <summary>
    /// Strange MVCS context of the game scene; each GameModeRoot makes its own, and it holds every
    /// binding the scene's logic, views and commands resolve.
    /// </summary>
    public class GameModeContext : MVCSContext {
        /// <summary>
        /// The scene's root view, kept so mapBindings can hand it out as the ICoroutineProvider
        /// value.
        /// </summary>
        private readonly GameModeRoot root;
        /// <summary>
        /// MANUAL_MAPPING keeps the base constructor from mapping. Bindings are made only when
        /// Start is called, which GameModeRoot.Awake does right after construction. That is why
        /// root, assigned after base(...) returns, is already set when mapBindings reads it.
        /// </summary>
        public GameModeContext(GameModeRoot view) : base(view, ContextStartupFlags.MANUAL_MAPPING) {
            root = view;
        }
        /// <summary>
        /// Runs once, from the context's Start. Order matters where a step reads the binder during
        /// mapping: Game and GameContextInstallersHolder are resolved with GetInstance in the
        /// middle and at the end, and the installers come after every binding of this method.
        /// </summary>
        protected override void mapBindings() {
            // Classes in these three namespaces that carry Strange's implicit-binding attributes
            // are bound by this scan, before any explicit binding here.
            implicitBinder.ScanForAnnotatedClasses("GalraLio.MyGym.Core.Strange", "GalraLio.MyGym.Data.Leaderboards", "GalraLio.MyGym.View.UI.GlobalView.Zones");
            // Binding a signal in the signal command binder also maps it as a singleton for
            // injection. So the GameModeContextRemoved injected into GameModeRoot and dispatched
            // from its OnDestroy is this context's instance; this method gives it no command.
            commandBinder.Bind<GameModeContextRemoved>();
            // A singleton bound without To maps to its own type; the one shared instance is
            // created on first request, not here.
            injectionBinder.Bind<ShoppingProvider>().ToSingleton();
            injectionBinder.Bind<Logic.Quests.Facade.LogicQuests>().ToSingleton();
            injectionBinder.Bind<LogicSportsmen>().ToSingleton();
            injectionBinder.Bind<FacebookBonusListener>().ToSingleton();

            // One InAppPurchasesProcessor instance serves both bindings, so in-app purchases and
            // direct InAppPurchasesProcessor injections share state.
            injectionBinder.Bind<IShopPurchaseProtocol<InAppItem>>().Bind<InAppPurchasesProcessor>().To<InAppPurchasesProcessor>().ToSingleton();
            injectionBinder.Bind<LogicRankAchievements>().ToSingleton();
            injectionBinder.Bind<LogicTrainers>().ToSingleton();

            injectionBinder.Bind<Messaging>().ToSingleton();
            // Named "Game", so only injections that ask for SignalScheduler under that name get
            // this GameSignalsScheduler. Its Coroutiner is filled from the ICoroutineProvider
            // binding made further down. Binding that later in this method is enough, because the
            // singleton is built on first request, after mapping.
            injectionBinder.Bind<SignalScheduler>().To<GameSignalsScheduler>().ToSingleton().ToName("Game");
            injectionBinder.Bind<RefreshMessages>().ToSingleton();
            injectionBinder.Bind<SwitchGlobalViewSignal>().ToSingleton();
            injectionBinder.Bind<SocialEventsRouter>().ToSingleton();

            injectionBinder.Bind<FixHelpRequested>().ToSingleton();
            injectionBinder.Bind<FixHelpProvided>().ToSingleton();
            injectionBinder.Bind<FixHelpRequestShared>().ToSingleton();

            // One provider per GameZone, told apart by name, so a consumer asking for
            // ZoneInfoProvider under a zone's name gets that zone's subclass. Each is a singleton,
            // so its CurrentTemplate and TemplateChanged subscribers are shared by everyone asking
            // for that zone.
            injectionBinder.Bind<ZoneInfoProvider>().To<JuiceBarZoneInfoProvider>().ToName(GameZone.JuiceBar).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<GymZoneInfoProvider>().ToName(GameZone.Gym).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<SportAgencyZoneInfoProvider>().ToName(GameZone.SportAgency).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<SportClubZoneInfoProvider>().ToName(GameZone.ProSportClub).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<StorageZoneInfoProvider>().ToName(GameZone.Storage).ToSingleton();
            injectionBinder.Bind<ZoneInfoProvider>().To<HqZoneInfoProvider>().ToName(GameZone.Hq).ToSingleton();
            injectionBinder.Bind<GlobalViewData>().To<GlobalViewData>().ToSingleton();
            // These two are not singletons: each injection of IRoomActivator or RoomActivator gets
            // a new RoomActivator, and the two bindings never share an instance.
            injectionBinder.Bind<IRoomActivator>().To<RoomActivator>();
            injectionBinder.Bind<RoomActivator>().To<RoomActivator>();
            // The existing root view is handed out as is; a ToValue binding is never constructed
            // by the container.
            injectionBinder.Bind<ICoroutineProvider>().To<GameModeRoot>().ToValue(root);
            
            // One LogicGuard answers to both IPersistentsProvider and LogicGuard.
            injectionBinder.Bind<IPersistentsProvider>().Bind<LogicGuard>().To<LogicGuard>().ToSingleton();

            injectionBinder.Bind<LogicJuiceBar>().ToSingleton();
            injectionBinder.Bind<RepairStepSignal>().ToSingleton();

            // Order matters: logic and presenters are paired before standalone components start.
            commandBinder.Bind<GameSceneStartedSignal>()
                         .To<InitLogicPresenterPairsCommand>()
                         .To<InitStandaloneLogicComponentsCommand>()
                         .To<WaitFrameCommand>()
                         .InSequence();

            // The scene's PresenterSpawner has started: the add-ons' scene objects and the
            // presenters are made and started (a frame later: their Start hands the logic its
            // presenter, which registers it for loading), the save is applied and the game
            // starts (LoadingStep.Launching), the rooms it holds are built (the room manager has
            // rooms only once the save is applied), and saving is turned on. Then the legal check
            // (its answer decides the ads' consent and the social logins), the ads, the server
            // session, the particles warmed up under the splash, the splash goes, the needed
            // tutorials start, and the windows that wait for no tutorial follow one by one; the idle
            // trainers' earnings window waits for the tutorials and windows before it.
            commandBinder.Bind<GameSceneLoaded>()
                         .To<InstantiateSceneObjectsFromModulesCommand>()
                         .To<InitPresentersCommand>()
                         .To<WaitFrameCommand>()
                         .To<ActivateSecondaryInitGameObjectsCommand>()
                         .To<LaunchGameCommand>()
                         .To<WaitForSceneBuildCompletionCommand>()
                         .To<MyGym.Strange.Commands.Technical.TryUnblockSavesCommand>()
                         .To<Legal.CheckLegalIssuesCommand>()
                         .To<InitAdvertisementsCommand>()
                         .To<MyGym.Strange.Commands.Technical.TryToStartNetworkSessionCommand>()
                         .To<global::Strange.Commands.Technical.PrewarmParticlesCommand>()
                         .To<RemoveSplashAsyncCommand>()
                         .To<Commands.Game.StartNeededTutorialsCommand>()
                         .To<ShowSpecialOffersCommand>()
                         .To<Commands.Game.CheckForAvailableOffersCommand>()
                         .To<Commands.Game.ShowNewsCommand>()
                         .To<Commands.Game.TryShowRateUsWindowCommand>()
                         .To<MyGym.Trainers.Idle.Commands.TryShowIdleTrainerWindowCommand>()
                         .InSequence();
            // No InSequence: each dispatch runs this single command.
            commandBinder.Bind<SetGameObjectActiveStateByTag>().To<SetGameObjectActiveStateByTagCommand>();

            // The game scene's logic services. Those with a main-mode and a demo-mode version are
            // bound below by mode.
            injectionBinder.Bind<DataTables>().ToValue(DataTables.instance);
            injectionBinder.Bind<Logic.Core.ISaver>().To<Logic.Core.Saver>().ToSingleton();
            injectionBinder.Bind<Logic.Core.Saves.SaveScheduler>().ToSingleton();
            injectionBinder.Bind<Logic.Tutorial.LogicTutorial>().ToSingleton();
            injectionBinder.Bind<Logic.Tutorial.TutorialSharedState>().ToSingleton();
            injectionBinder.Bind<View.UI.Windows.Dialogs.IModalDialog>().To<View.UI.Windows.Dialogs.ModalDialogs>().ToSingleton();
            injectionBinder.Bind<Logic.Providers.INewsProvider>().To<Logic.Providers.NewsProvider>().ToSingleton();
            injectionBinder.Bind<Data.News.LocalNewsProvider>().ToSingleton();
            injectionBinder.Bind<Logic.Rewards.IRewarder>().To<Logic.Rewards.Rewarder>().ToSingleton();
            injectionBinder.Bind<Logic.Rewards.Data.IRewardDataFactory>().To<Logic.Rewards.Data.RewardDataFactory>().ToSingleton();
            injectionBinder.Bind<Logic.Player.Wallet.IWallet>().To<Logic.Player.Wallet.Wallet>().ToSingleton();
            injectionBinder.Bind<Logic.Player.Wallet.IAccountFactory>().To<Logic.Player.Wallet.StrangeAccountFactory>().ToSingleton();
            injectionBinder.Bind<Logic.Shop.ICashier>().To<Logic.Shop.Cashier>().ToSingleton();
            injectionBinder.Bind<Logic.Shop.IInAppModifierProvider>().To<Logic.Shop.InAppModifierProvider>().ToSingleton();
            injectionBinder.Bind<LogicAdvertisements>().ToSingleton();
            injectionBinder.Bind<KiipOffersLogic>().ToSingleton();
            injectionBinder.Bind<Logic.Estate.Facade.EquipmentRegistry>().ToSingleton();
            // Each piece of equipment is its own instance, made by the equipment manager.
            injectionBinder.Bind<Logic.Estate.Equipment>().To<Logic.Estate.Equipment>();
            injectionBinder.Bind<Logic.Rooms.Types.IRoomFactory>().To<Logic.Rooms.Types.RoomFactory>().ToSingleton();
            injectionBinder.Bind<Logic.NextDayDetector>().ToSingleton();
            // One completion, claim, time-out and seen signal per quest type, shared by its quests,
            // their manager and the listeners.
            foreach (var quest in new[] {
                         (typeof(Logic.Quests.Visitor.VisitorQuestLogic), typeof(Data.Quests.Visitor.VisitorQuestData)),
                         (typeof(Logic.Quests.Juicer.JuiceQuestLogic), typeof(Data.Quests.Juicer.JuiceQuestData)),
                         (typeof(Logic.Quests.DailyQuest.DailyQuest), typeof(Data.Quests.DailyQuest.DailyQuestData)),
                         (typeof(Logic.Quests.SportQuest.SportLaneQuest.SingleSportLaneQuest), typeof(Data.Quests.SportQuest.SportLaneQuestData)),
                         (typeof(Logic.Quests.SportQuest.SportQuest<Data.Quests.SportQuest.SportTimeQuestData, Logic.Quests.SportQuest.SportObjectiveLogic<Data.Quests.SportQuest.SportObjectiveData>, Data.Quests.SportQuest.SportObjectiveData>), typeof(Data.Quests.SportQuest.SportTimeQuestData)) })
                foreach (var signal in new[] { typeof(QuestCompleted<,>), typeof(QuestClaimed<,>), typeof(QuestTimeRunOut<,>), typeof(QuestSeen<,>) })
                    injectionBinder.Bind(signal.MakeGenericType(quest.Item1, quest.Item2)).ToSingleton();
            // The scene's interaction hub, and the getters of world, look-at and spawn positions
            // for the people.
            injectionBinder.Bind<CoreInteraction.IInteractionHubReceiver>().Bind<CoreInteraction.InteractionHub>().To<CoreInteraction.InteractionHub>().ToSingleton();
            // Selection and its configuration go through the same Selector, so settings made
            // through ISelectorConfigurator act on the object ISelector consumers use.
            injectionBinder.Bind<CoreInteraction.ISelector>().Bind<CoreInteraction.ISelectorConfigurator>().To<CoreInteraction.Selector>().ToSingleton();
            // Each position getter interface gets one shared implementation; its factory class is
            // a separate singleton bound to itself, not to the getter.
            injectionBinder.Bind<View.Actors.DestinationConverters.IWorldPositionGetter>().To<View.Actors.DestinationConverters.WorldPositionGetter>().ToSingleton();
            injectionBinder.Bind<View.Actors.DestinationConverters.WorldPositionGetterFactory>().ToSingleton();
            injectionBinder.Bind<View.Actors.DestinationConverters.ILookAtPositionGetter>().To<View.Actors.DestinationConverters.LookAtPositionGetter>().ToSingleton();
            injectionBinder.Bind<View.Actors.DestinationConverters.LookAtPositionGetterFactory>().ToSingleton();
            injectionBinder.Bind<View.Actors.DestinationConverters.ISpawnPositionGetter>().To<View.Actors.DestinationConverters.SpawnPositionGetter>().ToSingleton();
            injectionBinder.Bind<View.Actors.DestinationConverters.SpawnPositionGetterFactory>().ToSingleton();
            injectionBinder.Bind<DailyQuestReplaced>().ToSingleton();
            // One reward-modifier list per quest type, shared by the add-ons that fill it and the
            // quests that read it.
            injectionBinder.Bind<Logic.Quests.Visitor.RewardModifiersFactory<Logic.Quests.Visitor.VisitorQuestLogic>>().ToSingleton();
            // Each closed generic type is its own key, so the visitor, juice and daily quest
            // modifier lists are three separate singletons. No list is bound in this method for
            // the sport quest types.
            injectionBinder.Bind<Logic.Quests.Visitor.RewardModifiersFactory<Logic.Quests.Juicer.JuiceQuestLogic>>().ToSingleton();
            injectionBinder.Bind<Logic.Quests.Visitor.RewardModifiersFactory<Logic.Quests.DailyQuest.DailyQuest>>().ToSingleton();
            injectionBinder.Bind<Logic.Quests.DailyQuest.IDailyQuestGenerator>().To<Logic.Quests.DailyQuest.DailyQuestGenerator>().ToSingleton();
            injectionBinder.Bind<Logic.Quests.DailyQuest.IDailyQuestsTimeOutProvider>().To<Logic.Quests.DailyQuest.DailyQuestsTimeOutProvider>().ToSingleton();
            injectionBinder.Bind<Logic.Scenarios.IScenarioRunner>().To<Logic.Scenarios.ScenarioRunner>().ToSingleton();
            injectionBinder.Bind<Logic.Scenarios.CutScenes.CutScenesDirector>().ToSingleton();
            injectionBinder.Bind<Logic.Configs.IAbTester>().To<Logic.Configs.FeaturesTester>().ToSingleton();
            // The code that reads ITutorialStateProvider and anything injecting the concrete
            // TutorialStateProvider see the same instance and state.
            injectionBinder.Bind<Advertisements.ITutorialStateProvider>().Bind<Advertisements.TutorialStateProvider>().To<Advertisements.TutorialStateProvider>().ToSingleton();
            injectionBinder.Bind<Logic.Common.SkipLogic.Strategies.ISkipStrategy>().To<Logic.Common.SkipLogic.Strategies.DefaultSkipStrategy>().ToSingleton();
            injectionBinder.Bind<View.Rewards.IVisualRewarder>().To<View.Rewards.VisualRewarder>().ToSingleton();
            injectionBinder.Bind<View.UI.Quests.IUnlockImageProvider>().To<View.UI.Quests.UnlockImageProvider>().ToSingleton();
            injectionBinder.Bind<Legal.LegalDataProvider>().ToSingleton();
            injectionBinder.Bind<Persons.IPersonaManager>().To<Persons.PersonaManager>().ToSingleton();
            injectionBinder.Bind<Logic.Rewards.Lootboxes.LootboxEventsRouter>().ToSingleton();
            injectionBinder.Bind<SpendingEventsRouter>().ToSingleton();
            injectionBinder.Bind<View.UI.Windows.IWindowPrefabProvider>().To<View.UI.Windows.WindowPrefabProvider>().ToSingleton();

            // Signals of this scene's logic and views.
            injectionBinder.Bind<GameStarted>().ToSingleton();
            // Signals are singletons so that every dispatcher and listener of a type in this
            // context hold the same instance. A listener added to a second instance would never
            // hear the dispatch.
            injectionBinder.Bind<SaveRequested>().ToSingleton();
            injectionBinder.Bind<TransactionalSaveRequested>().ToSingleton();
            injectionBinder.Bind<NewDayStarted>().ToSingleton();
            injectionBinder.Bind<NewsUpdated>().ToSingleton();
            injectionBinder.Bind<GymLiked>().ToSingleton();
            injectionBinder.Bind<Logic.Rewards.Lootboxes.LootboxOpened>().ToSingleton();
            injectionBinder.Bind<UserGainedSomething>().ToSingleton();
            injectionBinder.Bind<UserSpentSomething>().ToSingleton();
            injectionBinder.Bind<InAppTransactionFailed>().ToSingleton();
            injectionBinder.Bind<SpecialOfferStateChanged>().ToSingleton();
            injectionBinder.Bind<TimerElapsed>().ToSingleton();
            injectionBinder.Bind<InitialTutorialsFinished>().ToSingleton();
            injectionBinder.Bind<Logic.Trainers.Facade.TrainerChangedNameSignal>().ToSingleton();
            injectionBinder.Bind<CancelButtonPressed>().ToSingleton();
            injectionBinder.Bind<CoreInteraction.SelectableSelectionChanged>().ToSingleton();
            injectionBinder.Bind<View.Inputs.UserTappedOnScreen>().ToSingleton();
            injectionBinder.Bind<View.Inputs.UserTouchedScreen>().ToSingleton();
            
            // In a sequence, the transfer to the club runs before TryToBuyItemCommand. If a
            // command in a Strange sequence fails, the commands after it do not run.
            commandBinder.Bind<TryToBuyDecorOrEquipSignal>()
                         .To<TransferToClubCommand>()
                         .To<TryToBuyItemCommand>()
                         .InSequence();
            
            // Uses the same purchase command as decor and equipment, preceded by the sport club
            // transfer instead.
            commandBinder.Bind<TryToBuySportEquipSignal>()
                         .To<TransferToSportClubCommand>()
                         .To<TryToBuyItemCommand>()
                         .InSequence();
            
            // Interior items use the club transfer but their own purchase command.
            commandBinder.Bind<TryToBuyInteriorSignal>()
                         .To<TransferToClubCommand>()
                         .To<TryToBuyInteriorCommand>()
                         .InSequence();
            
            // Sport resources, their skips and bank items have no transfer step; each of these
            // signals runs one command.
            commandBinder.Bind<TryToBuySportResourceSignal>().To<TryToBuySportResourceCommand>();
            commandBinder.Bind<TryToSkipSportResourceSignal>().To<TryToSkipSportResourceCommand>();
            commandBinder.Bind<TryToBuyBankItemSignal>().To<TryToBuyBankItemCommand>();
            // The signal is also bound as a singleton above; each dispatch passes its bool to
            // SetHudGlobalViewModeCommand.
            commandBinder.Bind<SwitchGlobalViewSignal>().To<SetHudGlobalViewModeCommand>();
            commandBinder.Bind<ReadyForSocialLogin>().To<LoginToSocialNetworksCommand>();

            // Game is resolved while mapping, so its mode must already be set before this context
            // starts. The choice is made once per context, and changing mode therefore needs a new
            // context.
            if (injectionBinder.GetInstance<Logic.Core.Game>().IsInMainMode) {
                // These services are bound only in this branch; in demo mode this method gives
                // them no binding at all.
                injectionBinder.Bind<Logic.SportAgency.Facade.LogicSportAgency>().ToSingleton();
                injectionBinder.Bind<SportLaneQuestLogic>().ToSingleton();
                injectionBinder.Bind<SportTimeQuestLogic>().ToSingleton();
                injectionBinder.Bind<SportsmanTrainingLogic>().ToSingleton();
                injectionBinder.Bind<Logic.Notifications.LogicNotifications>().ToSingleton();
                injectionBinder.Bind<LogicWheelOfFortune>().ToSingleton();

                // Injections of IOffersProvider and of the concrete SpecialOffersProvider share
                // one instance.
                injectionBinder.Bind<Logic.SpecialOffers.IOffersProvider>().Bind<Logic.SpecialOffers.SpecialOffersProvider>().To<Logic.SpecialOffers.SpecialOffersProvider>().ToSingleton();
                injectionBinder.Bind<Logic.Storables.IStorage>().To<Logic.Storables.Storage>().ToSingleton();
                injectionBinder.Bind<Legal.IUserLegal>().To<Legal.UserLegal>().ToSingleton();

                // An object made here with new and bound ToValue exists as soon as this branch
                // runs, and both interfaces return that same object. The demo branch binds the
                // same interface pairs to its demo classes.
                injectionBinder.Bind<IPersonManager>().Bind<ILogicPersonManager>().ToValue(new LogicPersonManagerGame());
                injectionBinder.Bind<IPlayerProfileManager>().Bind<ILogicPlayerProfile>().ToValue(new LogicPlayerProfileGame());
                // In full play, the equipment manager also serves as the purchase protocol for
                // estate shop items; the demo version is not bound for that.
                injectionBinder.Bind<Logic.Estate.Facade.IEquipmentManager>().Bind<GalraLio.MyGym.Logic.Estate.Facade.ILogicEquipmentManager>().Bind<IShopPurchaseProtocol<EstateShopItem>>().ToValue(new GalraLio.MyGym.Logic.Estate.Facade.EquipmentManagerGame());
                injectionBinder.Bind<Logic.Rooms.Facade.IRoomManager>().Bind<GalraLio.MyGym.Logic.Rooms.Facade.ILogicRoomManager>().ToValue(new GalraLio.MyGym.Logic.Rooms.Facade.LogicRoomManagerGame());
            } else {
                // A friend's gym offers nothing, stores nothing and asks for no consent.
                injectionBinder.Bind<Logic.SpecialOffers.IOffersProvider>().To<Logic.SpecialOffers.SpecialOffersStub>().ToSingleton();
                injectionBinder.Bind<Logic.Storables.IStorage>().To<Logic.Storables.StorageStub>().ToSingleton();
                injectionBinder.Bind<Legal.IUserLegal>().To<Legal.UserLegalStub>().ToSingleton();

                // The demo classes fill the same interfaces as the game ones, so consumers inject
                // the interface and get the current mode's object without knowing which it is.
                injectionBinder.Bind<IPersonManager>().Bind<ILogicPersonManager>().ToValue(new LogicPersonManagerDemo());
                injectionBinder.Bind<IPlayerProfileManager>().Bind<ILogicPlayerProfile>().ToValue(new LogicPlayerProfileDemo());
                injectionBinder.Bind<Logic.Estate.Facade.IEquipmentManager>().Bind<Logic.Estate.Facade.ILogicEquipmentManager>().ToValue(new GalraLio.MyGym.Logic.Estate.Facade.EquipmentManagerDemo());
                injectionBinder.Bind<Logic.Rooms.Facade.IRoomManager>().Bind<Logic.Rooms.Facade.ILogicRoomManager>().ToValue(new GalraLio.MyGym.Logic.Rooms.Facade.LogicRoomManagerDemo());
            }

            // Signals dispatched by this scene's logic whose commands use it.
            commandBinder.Bind<LevelUpSignal>().To<Commands.Game.ShowLevelUpWindowComand>();
            commandBinder.Bind<ExerciseSkipRequested>().To<Commands.Game.Person.SkipExerciseCommand>();
            commandBinder.Bind<TryToBuyInAppItem>().To<TryToBuyInAppItemCommand>();
            // The store (of the application) reports failed purchases; this scene's shop handles them.
            commandBinder.Bind<PurchaseFailed>().To<PurchaseFailedCommand>();
            // A purchase the store still holds from an earlier session is resumed once the game runs.
            commandBinder.Bind<GameStarted>().To<CheckPendingProductCommand>();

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
                // The installers were not built by this binder, so their injected members are
                // filled here before use. The false argument skips constructor injection, because
                // each installer already exists.
                injectionBinder.injector.Inject(installer, false);
                // Each installer gets both binders, so it can add injections and command bindings
                // to this context. Installers run in the holder's order, so a later one runs after
                // everything an earlier one bound.
                installer.ExecuteAfterBind(injectionBinder, commandBinder);
            }
        }
    }
}
