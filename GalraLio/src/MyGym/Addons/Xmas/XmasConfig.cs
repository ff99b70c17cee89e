/*
 * Holds the Christmas event's remotely configured decor shop, interior shop and timeline, plus two
 * fixed limits. The post-processor declared on DecorShop runs PostProcess on the whole config.
 * PostProcess turns each shop item's price into currencies, then links every interior shop entry
 * to its interior definition from the data tables. It reads both shop arrays and the injected
 * services, so all of them must be set by the time it runs. A currency that fails to resolve falls
 * back to coins, and a missing interior is logged and left null.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Currencies;

#endregion

namespace GalraLio.MyGym.Addons.Xmas
{
    public class XmasConfig
    {
        public const string Xmas = "Xmas";

        [Inject]
        public CurrencyFactory CurrencyFactory { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        [ConfigJsonProperty(Key = "Xmas_DecorShop", PostProcessor = typeof(XmasConfigsPostProcessor))]
        public EquipDecorShopConfig[] DecorShop { get; set; }

        [ConfigJsonProperty(Key = "Xmas_InteriorShop")]
        public InteriorShopConfig[] InteriorShop { get; set; }

        [ConfigJsonProperty(Key = "Xmas_Timeline")]
        public XmasTimelineConfig Timeline { get; set; }

        /// <summary>
        /// Fixed in code rather than read from remote configuration, as is GiftsLimit.
        /// </summary>
        public int MinLevelToParticipate
        {
            get { return 6; }
        }

        public int GiftsLimit
        {
            get { return 40; }
        }

        /// <summary>
        /// Prices are resolved before interiors are bound. Each step loops over its arrays, so a
        /// null DecorShop or InteriorShop array throws here.
        /// </summary>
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
        /// Accepts both shop arrays through array covariance, because their element types are
        /// treated as IHasPriceConfig.
        /// </summary>
        private void PostSerializeConfigList(IEnumerable<IHasPriceConfig> configs)
        {
            foreach (var config in configs)
            {
                PostDeserializeShopConfig(config);
            }
        }

        private void BindInteriors()
        {
            foreach (var config in InteriorShop)
            {
                // Takes the first interior whose Id matches; any further matches are ignored.
                var interior = DataTables.Interiors.FirstOrDefault(interiorConfig => interiorConfig.Id == config.Id);
                if (interior == null)
                {
                    Debug.LogError(string.Format("Can not find interior #{0}!", config.Id));
                }
                // Assigned even when the lookup failed, so that entry's Interior stays null after
                // the error is logged.
                config.Interior = interior;
            }
        }

        private void PostDeserializeShopConfig(IHasPriceConfig config)
        {
            try
            {
                // Lets the factory build each currency of the price.
                config.PriceConfig.PostDeserialize(CurrencyFactory.Create);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);

                // Retries the whole price with coin currencies. If this call throws too, the
                // exception leaves PostProcess.
                config.PriceConfig.PostDeserialize(CurrencyFactory.CreateCoins);
            }
        }

        /// <summary>
        /// Ignores the property it is given and post-processes the whole container, which must be
        /// an XmasConfig or the cast throws.
        /// </summary>
        private class XmasConfigsPostProcessor : IConfigPostProcessor
        {
            public void Process(object container, PropertyInfo pi)
            {
                var xmasConfig = (XmasConfig) container;
                xmasConfig.PostProcess();
            }
        }
    }
}
