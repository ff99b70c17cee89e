/*
 * Answers which windows are under an A/B test, using feature configs copied once from DataTables
 * after injection. GetWindowKey returns the matching config's key, or logs an error and returns
 * "default" when no config names that window.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using static GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Configs
{
    public class FeaturesTester : IAbTester
    {
        [Inject] public DataTables DataTables { get; set; }

        private List<FeatureConfig> features;
                
        [PostConstruct]
        public void Init()
        {   
            features = DataTables.Features.ToList();
        }

        public bool IsWindowTesting(WindowType id)
        {
            return features.OfType<WindowFeatureConfig>().Any(config => config.Window == id);
        }

        public string GetWindowKey(WindowType id)
        {
            // When several configs name the same window, the first one in the list wins.
            var feature = features.OfType<WindowFeatureConfig>().FirstOrDefault(f => f.Window == id);

            if (feature == null)
            {
                LogError($"Trying to fetch key for window {id} which is not under A/B test now, returning default");
                return "default";
            }

            return feature.Key;
        }
    }
}
