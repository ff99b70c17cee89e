/*
 * App-level setup for the Xmas addon. It binds a shared timeline, server API and tutorial state
 * across contexts, registers three Xmas currencies with the currency factory, and creates the Xmas
 * config so the remote configuration provider can fill it.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Modules.Xmas.Currencies;
using GalraLio.MyGym.Modules.Xmas.Network;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Modules.Xmas.Tutorial;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasAppContextInstaller : IContextInstaller
    {
        [Inject]
        public CurrencyFactory CurrencyFactory { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        [Inject]
        public IConfigurableProvider ConfigurableProvider { get; set; }

        public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            // Created without a config; the game-context installer assigns the timeline config
            // later from XmasConfig.
            var timeLine = new XmasTimeline(null);
            timeLine.DateTime = DateTime;
            // Bound as one value, so every context shares the same timeline.
            injectionBinder.Bind<XmasTimeline>().ToValue(timeLine).CrossContext();

            injectionBinder.Bind<IXmasServerApi>().To<XmasServerApi>().CrossContext();
            injectionBinder.Bind<XMasTutorialSharedState>().To<XMasTutorialSharedState>().CrossContext();

            AddCurrencies();
            AddXmasConfig(injectionBinder);
        }

        private void AddXmasConfig(IInjectionBinder injectionBinder)
        {
            var xmasConfig = new XmasConfig();
            injectionBinder.Bind<XmasConfig>().ToValue(xmasConfig).CrossContext();
            // Injected so that its CurrencyFactory is available when its post-processing runs.
            injectionBinder.injector.Inject(xmasConfig, false);
            ConfigurableProvider.AddObjectToConfigure(xmasConfig);
        }

        private void AddCurrencies()
        {
            // Each currency type is mapped to its class's Create method.
            CurrencyFactory.Add(CurrencyType.Xmas18Toys, Currency<Toys>.Create);
            CurrencyFactory.Add(CurrencyType.Xmas18Candies, Currency<Candies>.Create);
            CurrencyFactory.Add(CurrencyType.Xmas18Snowflakes,
                                Currency<Snowflakes>.Create);
        }
    }
}
