using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.Platforms;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Custom;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Commands.Dbg;
using GalraLio.MyGym.Core.Strange.Commands.Startup;
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Modules;
using GalraLio.MyGym.Modules.JuiceBar;
using GalraLio.MyGym.Modules.WheelOfFortune;
using GalraLio.MyGym.Modules.Xmas;
using GalraLio.MyGym.Strange.Commands.Technical;
using GalraLio.MyGym.Strange.Commands.Technical.Reloading;
using GalraLio.MyGym.Trainers;
using GalraLio.MyGym.View.UI;
using Newtonsoft.Json;
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;

namespace GalraLio.MyGym.Core.Strange {
    /// <summary>
    /// The application context (GameContext.Global). Its services and signals are bound
    /// CrossContext, so the game scene's GameModeContext sees them; AppStarted, dispatched from
    /// Launch, runs the start-up chain up to the loading of the game scene.
    /// </summary>
    public class GlobalContext : MVCSContext {
        /// <summary>The loader scene's root: the view, which the base constructor sets before it maps the bindings.</summary>
        private GlobalRoot root => (GlobalRoot) contextView;

        /// <summary>
        /// MANUAL_LAUNCH: the bindings are made at once, the chain starts when the root calls Launch.
        /// </summary>
        public GlobalContext(GlobalRoot view) : base(view, ContextStartupFlags.MANUAL_LAUNCH) {
        }

        public override void Launch() {
            // The loader scene's holder of the application services reads the game's mode and
            // state from the game bound here, and reports to the analytics bound here.
            PersistentCore.game = injectionBinder.GetInstance<Game>();
            UnityEngine.Object.FindObjectOfType<PersistentCore>().Analytics = injectionBinder.GetInstance<IAnalytics>();
            injectionBinder.GetInstance<AppStarted>().Dispatch();
        }

        protected override void mapBindings() {
            BindServices();
            BindCommands();
            // The add-ons' installers run after the context's own bindings, as they expect.
            InstallAddons();
        }

        private void BindServices() {
            // Coroutines and scheduled signals that must outlive the game scene run on the root.
            injectionBinder.Bind<ICoroutineProvider>().ToValue(root).ToName(GameContext.Global).CrossContext();
            injectionBinder.Bind<SignalScheduler>().ToSingleton().ToName(GameContext.Global).CrossContext();
            // The server's messages are read as the class their "type" names.
            injectionBinder.Bind<JsonSerializerSettings>().ToValue(new JsonSerializerSettings { Converters = { new GalraLio.MyGym.Network.Messages.MessageJsonConverter() } }).CrossContext();
            injectionBinder.Bind<IDateTime>().To<RealDateTime>().ToSingleton().CrossContext();

            // Runs from the start of the application until the splash goes away.
            injectionBinder.Bind<StartupWatch>().ToValue(new StartupWatch()).CrossContext();

            injectionBinder.Bind<IResourcesProvider>().To<ResourcesProvider>().ToSingleton().CrossContext();
            // The data tables look storables up by id while they parse, and they are first read
            // when the in-app store and the add-ons' installers are made below.
            injectionBinder.Bind<StorablesFactory>().ToSingleton().CrossContext();
            Storable.StorablesFactory = injectionBinder.GetInstance<StorablesFactory>();
            // One currency factory for both scenes: the add-ons register their currencies in it.
            injectionBinder.Bind<Logic.Currencies.CurrencyFactory>().ToSingleton().CrossContext();
            GalraLio.Utils.CurrencyExt.CurrencyFactory = injectionBinder.GetInstance<Logic.Currencies.CurrencyFactory>();
            injectionBinder.Bind<DataTables>().ToValue(DataTables.instance).CrossContext();

            // The platform of this build: the editor's, with no device store. Its users know it by
            // its roles; its in-app store serves both scenes.
            var platform = new EditorPlatform();
            injectionBinder.Bind<Platform>().Bind<IStoreOpener>().Bind<IStoreUrlProvider>().Bind<IGameAnalyticsKeysProvider>()
                           .Bind<IUnityAdsIdProvider>().Bind<ISocialNetworksProvider>()
                           .ToValue(platform).CrossContext();
            injectionBinder.Bind<IIapStore>().ToValue(platform.CreateInAppManager()).CrossContext();

            injectionBinder.Bind<AppSettings>().ToSingleton().CrossContext();
            injectionBinder.Bind<NetworkSettings>().ToSingleton().CrossContext();
            injectionBinder.Bind<DebugSettings>().ToSingleton().CrossContext();
            injectionBinder.Bind<Game>().ToSingleton().CrossContext();
            injectionBinder.Bind<IAnalytics>().To<AnalyticsManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<SoomlaGlobalContext>().ToSingleton().CrossContext();
            // The offers service (Kiip): its platform is the first one found in the build.
            injectionBinder.Bind<Offers.IOffers>().To<Offers.OffersManager>().ToSingleton().CrossContext();

            // Remote configuration: the add-ons register their config objects with the provider.
            injectionBinder.Bind<IConfigurableProvider>().To<Data.RemoteConfiguration.ConfigurableProvider>().ToSingleton().CrossContext();
            injectionBinder.Bind<ConfigTypeFiller>().ToSingleton().CrossContext();
            // The local configs are the defaults of the remote ones; their readers read the remote
            // fetcher.
            var remoteConfigs = new RemoteConfigFetcher();
            injectionBinder.Bind<IConfigFetcher>().To<LocalConfigFetcher>().ToSingleton().ToName(FetcherOrigin.Local).CrossContext();
            injectionBinder.Bind<IConfigFetcher>().ToValue(remoteConfigs).ToName(FetcherOrigin.Remote).CrossContext();
            injectionBinder.Bind<IConfigFetcher>().ToValue(remoteConfigs).ToName(FetcherOrigin.Fetcher).CrossContext();

            // Client identity and network.
            injectionBinder.Bind<ILocalDataSaver>().To<PersistentLocalDataSaver>().ToSingleton().CrossContext();
            injectionBinder.Bind<LocallySavedData>().ToSingleton().CrossContext();
            injectionBinder.Bind<LocalNetworkData>().ToSingleton().CrossContext();
            injectionBinder.Bind<XNetworkCore>().Bind<INetworkStatusChecker>().To<XNetworkCore>().ToSingleton().CrossContext();
            injectionBinder.Bind<Session>().ToSingleton().CrossContext();
            injectionBinder.Bind<IServerApi>().To<ServerApi>().ToSingleton().CrossContext();
            injectionBinder.Bind<ISocialManager>().To<SocialManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<IFriendsManager>().To<NetworkFriendsManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<Social.AvatarLoader>().ToSingleton().CrossContext();
            injectionBinder.Bind<Constraints>().ToSingleton().CrossContext();
            // The owner of the gym on show: set before a visit reloads the game scene, read by the
            // visited scene.
            injectionBinder.Bind<Logic.Rooms.GymOwner>().ToSingleton().CrossContext();

            // Saves: the local file, the server copy and a friend's save, and the chain that turns
            // their bytes into a save model.
            injectionBinder.Bind<ISaveIoWorker>().To<LocalSaveWorker>().ToSingleton().ToName("Offline").CrossContext();
            injectionBinder.Bind<ISaveIoWorker>().To<ServerSaveIoWorker>().ToSingleton().ToName("Online").CrossContext();
            injectionBinder.Bind<ISaveIoWorker>().To<FriendSaveIoWorker>().ToSingleton().ToName("Friend").CrossContext();
            injectionBinder.Bind<ISavePacker>().To<SavePacker>().ToSingleton().CrossContext();
            injectionBinder.Bind<ISaveParser>().To<SaveParser>().ToSingleton().CrossContext();
            injectionBinder.Bind<ISaveConverter>().To<SaveConverter>().ToSingleton().CrossContext();
            injectionBinder.Bind<SavePipeline>().ToSingleton().CrossContext();
            injectionBinder.Bind<SaveHolder>().ToSingleton().CrossContext();
            injectionBinder.Bind<IAutoConflictSolver>().To<AutoConflictSolver>().CrossContext();
            injectionBinder.Bind<IManualConflictSolver>().To<ManualConflictSolver>().ToSingleton().CrossContext();
            injectionBinder.Bind<ISocialConflictSolver>().To<ManualSocialConflictSolver>().ToSingleton().CrossContext();

            // The loader scene's splash and overlay.
            injectionBinder.Bind<ISplash>().To<SplashWithTips>().ToSingleton().CrossContext();
            injectionBinder.Bind<IModalConfirmWindow>().To<OverlayConfirmWindow>().ToSingleton().CrossContext();
            injectionBinder.Bind<IConflictView>().To<OverlayConflictView>().ToSingleton().CrossContext();
            injectionBinder.Bind<ILocalizationDataProvider>().ToValue(root.GetComponentInChildren<InitialLocalizationDataProvider>(true))
                           .ToName(InitialLocalizationDataProvider.Name).CrossContext();
            injectionBinder.Bind<ILocalizationDataProvider>().To<DataTablesLocalizationDataProvider>().ToSingleton()
                           .ToName(DataTablesLocalizationDataProvider.Name).CrossContext();

            // Signals dispatched on one side of the scene boundary and heard on the other.
            ShareSignal<PerformingLoadingStep>();
            ShareSignal<SwitchGameState>();
            ShareSignal<ApplicationPausedSignal>();
            ShareSignal<ApplicationFocusSignal>();
            ShareSignal<NetworkStatusChanged>();
            ShareSignal<SocialNetworkStateChanged>();
            ShareSignal<SocialFriendsUpdated>();
            ShareSignal<FollowerChanged>();
            ShareSignal<FriendsExpired>();
            ShareSignal<WindowHideRequest>();
            ShareSignal<ChangeSaveBehaviour>();
            ShareSignal<PurchaseFailed>();
        }

        /// <summary>
        /// Each add-on's app installer binds its shared objects (and registers its configs) here;
        /// its game installer and logic initializer are kept in the holder for the game scene.
        /// </summary>
        private void InstallAddons() {
            var addons = new List<IAddonInstaller> {
                new JuiceBarInstaller(),
                new XmasInstaller(),
                new TrainerInstaller(),
                new WheelOfFortuneInstaller(),
            }.OrderByDescending(addon => (int)addon.Priority).ToList();

            injectionBinder.Bind<GameContextInstallersHolder>().ToValue(new GameContextInstallersHolder(addons)).CrossContext();
            foreach (var addon in addons) {
                var installer = addon.AppContextInstaller;
                if (installer == null) continue;
                injectionBinder.injector.Inject(installer, false);
                installer.ExecuteAfterBind(injectionBinder, commandBinder);
            }
        }

        private void BindCommands() {
            // Order follows the commands' own dependencies: logging first; the splash is up before
            // the initial texts set its tip; the expansion-file check shows its errors in those
            // texts and comes before any further resource is read; analytics is ready before the
            // first event; local configs load and the remote fetch starts early; the boot request
            // gives the server address that the debug client lookup needs; the client ID is
            // settled before the start-up type is chosen.
            BindSignal<AppStarted>()
                .To<InitLoggingCommand>()
                .To<SetupGlobalComponentsCommand>()
                .To<CheckForCorrectStartCommand>()
                .To<DecideQualityCommand>()
                .To<ShowSplashCommand>()
                .To<SetInitialLocalizationCommand>()
                .To<InitAndroidOBBCommand>()
                .To<InitializeAnalyticsCommand>()
                .To<InititalizeGameAnalyticsCommand>()
                .To<InitSoomlaTracebackCommand>()
                .To<InitConfigsFetchingCommand>()
                .To<InitNetworkCommand>()
                .To<CheckDebugSettingsCommand>()
                .To<ChooseStartUpTypeCommand>()
                .InSequence();

            // First start: a new save. Otherwise the local and remote saves are compared. Then the
            // store starts (the config step waits for it), the fetched configs and the data-table
            // texts are applied, and the game scene loads.
            BindSignal<InitialStartUpSequence>()
                .To<PrepareInitialSaveCommand>()
                .To<TryLoginToSocialNetworksCommand>()
                .To<InitializeInAppStoreCommand>()
                .To<ApplyFetchedConfigsCommand>()
                .To<SetDataTablesLocalizationCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            BindSignal<UsualStartupSequence>()
                .To<ProcessSavesCommand>()
                .To<TryLoginToSocialNetworksCommand>()
                .To<InitializeInAppStoreCommand>()
                .To<ApplyFetchedConfigsCommand>()
                .To<SetDataTablesLocalizationCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            // Reloads: the splash covers the switch, the game scene is unloaded and loaded again.
            // (A visit to another gym is bound by the game scene: it reads the player's profile.)

            // Back from a friend's gym, or to a save restored from the cloud: the snapshot is put
            // back. The friend's gym goes before the mode switches (its views send what they
            // owe the friend as they go: the like).
            BindSignal<SwitchBackToMyGym>()
                .To<ShowSplashCommand>()
                .To<CloseWindowsCommand>()
                .To<RestoreSaveCommand>()
                .To<UnloadMainSceneCommand>()
                .To<SwitchToMainModeCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            BindSignal<RestoreMyGym>()
                .To<ShowSplashCommand>()
                .To<CloseWindowsCommand>()
                .To<RestoreSaveCommand>()
                .To<UnloadMainSceneCommand>()
                .To<SwitchToMainModeCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            // The player's own gym again from the local save (language change, long pause in a
            // friend's gym).
            BindSignal<ReloadGym>()
                .To<ShowSplashCommand>()
                .To<CloseWindowsCommand>()
                .To<ReloadMyGymCommand>()
                .To<RestoreSaveCommand>()
                .To<SwitchToMainModeCommand>()
                .To<UnloadMainSceneCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            // After a long pause in the own gym: a new session, the saves compared again.
            BindSignal<ReloadGameCompletely>()
                .To<ShowSplashCommand>()
                .To<CloseWindowsCommand>()
                .To<LogOutFromSessionCommand>()
                .To<UnloadMainSceneCommand>()
                .To<InitNetworkCommand>()
                .To<ProcessSavesCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            BindSignal<ShowSplash>().To<ShowSplashCommand>();
            BindSignal<RemoveSplash>().To<RemoveSplashCommand>();
            BindSignal<SaveReady>().To<WriteSaveCommand>();
            BindSignal<QuitFromApp>().To<QuitCommand>();
            BindSignal<ResetAccount>().To<ResetAccountCommand>();
            BindSignal<ContactSupportRequest>().To<ContactSupportCommand>();
        }

        /// <summary>
        /// One instance of the signal for every context.
        /// </summary>
        private void ShareSignal<T>() {
            injectionBinder.Bind<T>().ToSingleton().CrossContext();
        }

        /// <summary>
        /// A shared signal that this context's commands listen to.
        /// </summary>
        private ICommandBinding BindSignal<T>() {
            ShareSignal<T>();
            return commandBinder.Bind<T>();
        }
    }
}
