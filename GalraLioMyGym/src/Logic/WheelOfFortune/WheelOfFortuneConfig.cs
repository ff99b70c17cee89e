/*
 * JSON shape of the wheel's remote configuration. The WheelOfFortune key holds a general section
 * whose items list describes each slot by type, subtype, base value, level coefficient, dispersion
 * percentage and weight.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelOfFortuneConfig
    {
        [ConfigJsonProperty(Key = "WheelOfFortune")]
        public GeneralWoFConfig General { get; set; }
    }
    
    public class GeneralWoFConfig
    {
        [JsonProperty(PropertyName = "items")]
        public List<WheelItemConfig> Items { get; private set; } = new List<WheelItemConfig>();
    }

    public class WheelItemConfig
    {
        [JsonProperty(PropertyName = "type")]
        public WheelItemType Type { get; private set; }

        [JsonProperty(PropertyName = "subtype")]
        public string Subtype { get; private set; }

        [JsonProperty(PropertyName = "value")]
        public int Value { get; private set; }

        [JsonProperty(PropertyName = "level_coefficient")]
        public float LevelCoefficient { get; private set; }

        [JsonProperty(PropertyName = "dispersion_percents")]
        public int Dispersion { get; private set; }

        /// <summary>
        /// The only field with a public setter, and the creators copy it straight into
        /// WheelItem.Weight.
        /// </summary>
        [JsonProperty(PropertyName = "weight")]
        public int Weight { get; set; }
    }

}
