/*
 * JSON-mapped event dates read by XmasTimeline: start, soft end and hard end, under the keys
 * shown.
 */
namespace GalraLio.MyGym.Modules.Xmas
{
    using System;
    using Newtonsoft.Json;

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
