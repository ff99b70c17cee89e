/*
 * JSON root of the wheel config: the item rows plus start level, spin limit and reset interval in
 * seconds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelOfFortuneConfig
    {
        /// <summary>
        /// Defaults to an empty list, so a config without items gives a wheel of 12 default items.
        /// </summary>
        [JsonProperty("items")] public List<WheelItemConfig> Items { get; private set; } = new List<WheelItemConfig>();
        [JsonProperty("start-level")] public readonly int StartLevel;
        [JsonProperty("max-spins")] public readonly int MaxSpins;
        [JsonProperty("seconds-to-reset")] public readonly int SecondsToReset;
    }
}
