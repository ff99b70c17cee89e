/*
 * Holds the juice bar floor offers read from remote configuration under a single key, then
 * rewrites them once they are set. A nested post processor is named in the property's attribute
 * and calls PostProcess on the config that owns it. That step first resolves inherited offers
 * against the default floor shop table, then turns each remaining offer's price into currency
 * objects. Both injected dependencies must be set before post processing runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class JuiceBarConfig
    {
        [Inject]
        public CurrencyFactory CurrencyFactory { get; set; }
            
        [Inject]
        public DataTables DataTables { get; set; }
        
        [ConfigJsonProperty(Key = "JuiceBar_FloorShop", PostProcessor = typeof(JuiceBarConfigsPostProcessor))]
        public InteriorShopConfig[] FloorsShop { get; set; }

        private class JuiceBarConfigsPostProcessor: IConfigPostProcessor
        {
            public void Process(object container, PropertyInfo pi)
            {
                ((JuiceBarConfig)container).PostProcess();
            }
        }
        
        /// <summary>
        /// Floors are resolved before currencies, so the prices that get converted belong to the
        /// final list, default entries included.
        /// </summary>
        public void PostProcess()
        {
            PostProcessFloors();
            PostDeserializeCurrencies();
        }

        private void PostProcessFloors()
        {
            var result = new List<InteriorShopConfig>();
            foreach (var shopConfig in FloorsShop)
            {
                if (shopConfig.InheritFromDefaultShop)
                {
                    // Inherited offers are swapped for the default floor shop entry with the same
                    // Id and ignore their own fields; if no Id matches, the offer is skipped.
                    var defaultConfig = DataTables.FloorShop.FirstOrDefault(config => config.Id == shopConfig.Id);
                    if (defaultConfig != null)
                    {
                        result.Add(defaultConfig);
                    }
                }
                else
                {
                    result.Add(shopConfig);
                }
            }
            // The array is replaced rather than edited, so it can come out shorter than the
            // configured list when inherited offers find no match.
            FloorsShop = result.ToArray();
        }

        private void PostDeserializeCurrencies()
        {
            PostSerializeConfigList(FloorsShop);
        }

        private void PostSerializeConfigList(IEnumerable<IHasPriceConfig> configs)
        {
            foreach (var config in configs)
            {
                PostDeserializeShopConfig(config);
            }
        }

        /// <summary>
        /// If building a currency throws, the error is logged and the price is rebuilt with coins
        /// instead, so one bad offer does not stop the remaining offers from being processed.
        /// </summary>
        private void PostDeserializeShopConfig(IHasPriceConfig config)
        {
            try
            {
                config.PriceConfig.PostDeserialize(CurrencyFactory.Create);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                config.PriceConfig.PostDeserialize(CurrencyFactory.CreateCoins);
            }
        }
    }
}
