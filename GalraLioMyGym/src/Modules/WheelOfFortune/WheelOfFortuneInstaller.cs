/*
 * Registers the Wheel of Fortune add-on at two levels. At app level it registers the config type
 * for configuration and the save model with the save injector. At game level it binds the item
 * provider, the factory, the logic, the analytics router and three signals as singletons, plus a
 * zone info provider under the Wheel of Fortune zone name. Its logic initializer then calls
 * Prepare on the bound logic.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.WheelOfFortune;
using GalraLio.MyGym.Modules.WheelOfFortune.Analytics;
using GalraLio.MyGym.View.UI.GlobalView;
using GalraLio.MyGym.View.WheelOfFortune.Zones;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Modules.WheelOfFortune
{
    public class WheelOfFortuneInstaller : IAddonInstaller
    {
        public IContextInstaller AppContextInstaller => new AppInstaller();
        public GameContextInstaller GameContextInstaller => new GameInstaller();
        public ILogicComponentInitializer LogicInitializer => new WheelOfFortuneInitializer();
        public Priority Priority => Priority.WheelOfFortune;
        public string Name => "MyGym.WheelOfFortune";

        private class AppInstaller : AppContextInstaller
        {
            protected override void ExecuteAfterBind()
            {
                // This makes WheelOfFortuneConfig available; the provider later reads its
                // General.Items.
                RegisterObjectToConfigure<WheelOfFortuneConfig>();
                SaveInjector.Register<WheelOfFortuneSaveModel>();
            }
        }
        
        private class GameInstaller : GameContextInstaller
        {
            protected override string TutorialsFolder => "Tutorials.WheelOfFortune";

            protected override void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
            {
                // As singletons, the provider's registered modifiers and the factory's creator
                // instances persist for the whole game context rather than being rebuilt per
                // request.
                injectionBinder.Bind<IWheelItemsProvider>().To<WheelItemsProvider>().ToSingleton();
                injectionBinder.Bind<WheelItemsFactory>().ToSingleton();
                
                injectionBinder.Bind<LogicWheelOfFortune>().ToSingleton();
                injectionBinder.Bind<WheelOfFortuneEventsRouter>().ToSingleton();

                injectionBinder.Bind<WheelOfFortuneSpinFinished>().ToSingleton();
                injectionBinder.Bind<WheelOfFortunePrizeReceived>().ToSingleton();
                injectionBinder.Bind<WheelOfFortuneChangeFreeSpin>().ToSingleton();
                
                // A named binding, so ZoneInfoProvider resolves to this implementation only when
                // requested under the GameZone.WheelOfFortune name.
                injectionBinder.Bind<ZoneInfoProvider>().To<WheelOfFortuneZoneInfoProvider>().ToName(GameZone.WheelOfFortune).ToSingleton();
            }
        }

        public class WheelOfFortuneInitializer : ILogicComponentInitializer
        {
            [Inject] public LogicWheelOfFortune WheelOfFortune { get; set; }
            /// <summary>
            /// Only WheelOfFortune is used in Prepare. Injecting EventsRouter makes the injector
            /// resolve the singleton router whenever this initializer is injected.
            /// </summary>
            [Inject] public WheelOfFortuneEventsRouter EventsRouter { get; set; }

            public void Prepare()
            {
                WheelOfFortune.Prepare();
            }
        }
    }
}
