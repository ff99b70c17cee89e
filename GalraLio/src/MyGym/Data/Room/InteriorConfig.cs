/*
 * Json.NET data class holding an interior's id and name, read from the "id" and "name" keys.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Room
{
    [JsonObject]
    public class InteriorConfig
    {
        [JsonProperty("id")]
        public int Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }
    }
}
