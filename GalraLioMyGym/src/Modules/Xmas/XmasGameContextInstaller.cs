/*
 * Game-level setup for the Xmas addon. The shared step registers the Xmas shop, gives the timeline
 * its config, binds the Xmas logic, the Santa condition and the gift signals as singletons, and
 * adds Xmas reward modifiers for visitor, juice and daily quests. Each mode then binds its own
 * tree handler provider.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Modules.Xmas.Gifts;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Quests;
using GalraLio.MyGym.Modules.Xmas.Santa;
using GalraLio.MyGym.Modules.Xmas.Shop;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasGameContextInstaller : GameContextInstaller
    {
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public XmasConfig Config { get; set; }

        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public RewardModifiersFactory<VisitorQuestLogic> VisitorRewardModifiersFactory { get; set; }

        [Inject]
        public RewardModifiersFactory<JuiceQuestLogic> JuiceRewardModifiersFactory { get; set; }

        [Inject]
        public RewardModifiersFactory<DailyQuest> DailyQuestRewardModifiersFactory { get; set; }

        /// <summary>
        /// All three modifiers get the same timeline instance, so they share one reward window.
        /// </summary>
        private void AddRewardModifiers(XmasTimeline xmasTimeline)
        {
            VisitorRewardModifiersFactory.AddModifier(new VisitorQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
            JuiceRewardModifiersFactory.AddModifier(new JuiceQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
            DailyQuestRewardModifiersFactory.AddModifier(new DailyQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
        }

        protected override void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            ShoppingProvider.RegisterShop(new XmasShop());
            // Must run before anything reads the timeline, because the app installer created it
            // with a null config and its checks read Config.
            Timeline.Config = Config.Timeline;

            // Singleton, so every injection of IXmasLogic, including the logic initializer's,
            // receives the same object.
            injectionBinder.Bind<IXmasLogic>().To<XmasLogic>().ToSingleton();

            AddRewardModifiers(Timeline);

            injectionBinder.Bind<SantaAppearanceCondition>().ToSingleton();
            // Signals are singletons so that dispatchers and listeners such as GiftRemover share
            // one instance.
            injectionBinder.Bind<GiftRemoved>().ToSingleton();
            injectionBinder.Bind<GiftAdded>().ToSingleton();
        }


        protected override void InstallMainModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            // Main mode uses this tree handler provider, and demo mode binds the friend variant
            // below.
            injectionBinder.Bind<TreeHandlerProvider>().To<MyTreeHandlerProvider>().ToSingleton();
        }

        protected override void InstallDemoModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            injectionBinder.Bind<TreeHandlerProvider>().To<FriendTreeHandlerProvider>().ToSingleton();
        }
    }
}
