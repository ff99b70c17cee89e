/*
 * One JSON row of the wheel config: kind, subtype name, base amount, per-level coefficient,
 * dispersion percentage and weight.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelItemConfig
    {
        [JsonProperty("type")] public WheelItemType Type { get; private set; }
        [JsonProperty("subtype")] public string Subtype { get; private set; }
        [JsonProperty("value")] public int Value { get; private set; }
        [JsonProperty("level_coefficient")] public float LevelCoefficient { get; private set; }
        [JsonProperty("dispersion_percents")] public int Dispersion { get; private set;}
        /// <summary>
        /// Unlike the other properties, Weight has a public setter.
        /// </summary>
        [JsonProperty("weight")] public int Weight { get; set; }
    }
}
