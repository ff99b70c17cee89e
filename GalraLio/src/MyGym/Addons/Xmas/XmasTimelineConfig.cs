/*
 * JSON shape of the event's three time boundaries, which XmasTimeline compares with the current
 * clock.
 */
#region

using System;
using Newtonsoft.Json;

#endregion

namespace GalraLio.MyGym.Addons.Xmas
{
    [JsonObject]
    public class XmasTimelineConfig
    {
        [JsonProperty("startOfEvent")]
        public DateTime StartOfChristmasEvent { get; set; }
        [JsonProperty("softEndOfEvent")]
        public DateTime SoftEndOfEvent { get; set; }
        [JsonProperty("hardEndOfEvent")]
        public DateTime HardEndOfEvent { get; set; }
    }
}
