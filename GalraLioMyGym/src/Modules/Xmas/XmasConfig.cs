/*
 * Holds the Xmas settings read from remote configuration under three keys, plus fixed limits.
 * After the decor shop key is loaded, a post-processor resolves each shop entry's price config
 * through the currency factory, retrying with coins if that throws.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Data.RemoteConfiguration;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasConfig
    {
        [Inject]
        public CurrencyFactory CurrencyFactory { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        /// <summary>
        /// Also used as the Xmas shop id.
        /// </summary>
        public const string Xmas = "Xmas";

        [ConfigJsonProperty(Key = "Xmas_DecorShop", PostProcessor = typeof(XmasConfigsPostProcessor))]
        public EquipDecorShopConfig[] DecorShop { get; set; }

        [ConfigJsonProperty(Key = "Xmas_InteriorShop")]
        public InteriorShopConfig[] InteriorShop { get; set; }

        [ConfigJsonProperty(Key = "Xmas_Timeline")]
        public XmasTimelineConfig Timeline { get; set; }

        /// <summary>
        /// Level gate shared by the reward modifiers and the Santa condition.
        /// </summary>
        public int MinLevelToParticipate => 8;

        public int GiftsLimit => 40;

        public void PostProcess()
        {
            PostDeserializeCurrencies();
            BindInteriors();
        }

        private void PostDeserializeCurrencies()
        {
            PostSerializeConfigList(DecorShop);
            PostSerializeConfigList(InteriorShop);
        }

        /// <summary>
        /// Handles decor and interior entries alike through their shared price interface.
        /// </summary>
        private void PostSerializeConfigList(IEnumerable<IHasPriceConfig> configs)
        {
            foreach (IHasPriceConfig shopConfig in configs)
            {
                PostDeserializeShopConfig(shopConfig);
            }
        }

        private void BindInteriors()
        {
            foreach (InteriorShopConfig interiorShopConfig in InteriorShop)
            {
            }
        }

        private void PostDeserializeShopConfig(IHasPriceConfig config)
        {
            // If the configured currency cannot be created, the error is logged and the price is
            // rebuilt with coins instead.
            try {
                config.PriceConfig.PostDeserialize(CurrencyFactory.Create);
            }
            catch (System.Exception e) {
                GalraLio.Debug.LogError(e);
                config.PriceConfig.PostDeserialize(CurrencyFactory.CreateCoins);;
            }
        }

        private class XmasConfigsPostProcessor : IConfigPostProcessor
        {
            /// <summary>
            /// The container is cast to XmasConfig, so this processor only works on that type.
            /// </summary>
            public void Process(object container, System.Reflection.PropertyInfo pi)
            {
                var config = (XmasConfig)container;
                config.PostProcess();
            }
        }
    }
}
