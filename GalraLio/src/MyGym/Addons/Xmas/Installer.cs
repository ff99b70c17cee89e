/*
 * Plugs the Xmas add-on into the app as three stages: an app-context installer, a game-context
 * installer and a logic initializer, with priority 100 and the name "Xmas". The app installer
 * binds one timeline, the server API and one config across contexts, and registers three
 * currencies. The game installer injects that config and timeline, so the app bindings must exist
 * before it runs. It gives the timeline its config, binds the logic, tree handler, Santa condition
 * and gift signal, and registers the shop, quest reward modifiers and wheel modifier. The
 * initializer then prepares the bound logic.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Addons.Xmas.Currencies;
using GalraLio.MyGym.Addons.Xmas.Logic;
using GalraLio.MyGym.Addons.Xmas.Network;
using GalraLio.MyGym.Addons.Xmas.Quests;
using GalraLio.MyGym.Addons.Xmas.Shop;
using GalraLio.MyGym.Addons.Xmas.Santa;
using GalraLio.MyGym.Addons.Xmas.Tree;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.WheelOfFortune;

namespace GalraLio.MyGym.Addons.Xmas
{
    public class Installer : IAddonInstaller
    {
        /// <summary>
        /// The app installer is kept in a field, so every read returns the same instance. The game
        /// installer and logic initializer below are created anew on each property read.
        /// </summary>
        private readonly AppContextInstaller appContext = new AppContextInstaller();

        public IContextInstaller AppContextInstaller => appContext;

        public IContextInstaller GameContextInstaller => new GameContextInstaller();

        public ILogicComponentInitializer LogicInitializer => new XmasLogicInitializer();

        public int Priority => 100;

        public string Name => "Xmas";
    }

    public class AppContextInstaller : IContextInstaller
    {
        [Inject] public CurrencyFactory CurrencyFactory { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public IConfigurableProvider ConfigurableProvider { get; set; }

        public void ExecuteAfterBind(IInjectionBinder injectionBinder)
        {
            var timeline = new XmasTimeline {DateTime = DateTime};
            // The single timeline instance is bound cross-context, so the game context injects
            // this same object. GameContextInstaller later sets its Config.
            injectionBinder.Bind<XmasTimeline>().ToValue(timeline).CrossContext();
            injectionBinder.Bind<IXmasServerApi>().To<XmasServerApi>().CrossContext();

            AddCurrencies();
            AddXmasConfig(injectionBinder);
        }

        private void AddXmasConfig(IInjectionBinder injectionBinder)
        {
            var config = new XmasConfig();
            injectionBinder.Bind<XmasConfig>().ToValue(config).CrossContext();
            // Binding alone does not fill the config's own [Inject] members, so they are injected
            // explicitly before the config is handed to ConfigurableProvider.
            injectionBinder.injector.Inject(config, false);
            ConfigurableProvider.AddObjectToConfigure(config);
        }

        private void AddCurrencies()
        {
            // Each Add returns the factory, so the calls chain: Gem2 maps to Toys, Gem1 to Candies
            // and Gem3 to Snowflakes.
            CurrencyFactory
                .Add(CurrencyType.Gem2, Currency<Toys>.Create)
                .Add(CurrencyType.Gem1, Currency<Candies>.Create)
                .Add(CurrencyType.Gem3, Currency<Snowflakes>.Create);
        }
    }

    public class GameContextInstaller : IContextInstaller
    {
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public XmasConfig Config { get; set; }
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public IWheelItemsProvider WheelItemsProvider { get; set; }
        [Inject] public RewardModifiersFactory<VisitorQuestLogic> VisitorRewardModifiersFactory { get; set; }
        [Inject] public RewardModifiersFactory<JuiceQuestLogic> JuiceRewardModifiersFactory { get; set; }
        [Inject] public RewardModifiersFactory<DailyQuest> DailyQuestRewardModifiersFactory { get; set; }

        public void ExecuteAfterBind(IInjectionBinder injectionBinder)
        {
            ShoppingProvider.RegisterShop(new XmasShop());
            // The timeline is created in the app context without a config; it only receives
            // XmasConfig.Timeline here, before the reward modifiers are handed the same timeline
            // object.
            Timeline.Config = Config.Timeline;
            // One XmasLogic per game context; XmasLogicInitializer relies on this instance being a
            // LogicComponent.
            injectionBinder.Bind<IXmasLogic>().To<XmasLogic>().ToSingleton();
            AddRewardModifiers(Timeline);

            // The Game instance decides which tree handler is bound: MyTreeHandlerProvider in main
            // mode, FriendTreeHandlerProvider otherwise.
            if (injectionBinder.GetInstance<Game>().IsInMainMode)
            {
                injectionBinder.Bind<TreeHandlerProvider>().To<MyTreeHandlerProvider>().ToSingleton();
            }
            else
            {
                injectionBinder.Bind<TreeHandlerProvider>().To<FriendTreeHandlerProvider>().ToSingleton();
            }

            injectionBinder.Bind<SantaAppearanceCondition>().ToSingleton();
            // A singleton, so the XmasLogic that dispatches and every GiftRemover that listens
            // share one signal instance.
            injectionBinder.Bind<GiftRemoved>().ToSingleton();
            
            WheelItemsProvider.RegisterWheelItemsModifier(new XmasWheelItemsModifier());
        }

        /// <summary>
        /// Each of the three quest reward factories gets its own Xmas modifier, all built from the
        /// same timeline, config and profile.
        /// </summary>
        private void AddRewardModifiers(XmasTimeline xmasTimeline)
        {
            VisitorRewardModifiersFactory.AddModifier(
                new VisitorQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
            JuiceRewardModifiersFactory.AddModifier(
                new JuiceQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
            DailyQuestRewardModifiersFactory.AddModifier(
                new DailyQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
        }
    }

    public class XmasLogicInitializer : ILogicComponentInitializer
    {
        [Inject] public IXmasLogic Xmas { get; set; }
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public Game Game { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }

        /// <summary>
        /// The cast throws if the bound IXmasLogic is not a LogicComponent; XmasLogic, bound in
        /// GameContextInstaller, is one.
        /// </summary>
        public void Prepare()
        {
            ((LogicComponent) Xmas).Prepare();
            AddTutorials();
        }

        private void AddTutorials()
        {
            if (Game.IsInMainMode)
            {
                return;
            }
        }
    }
}
