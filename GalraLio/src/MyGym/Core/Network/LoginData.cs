/*
 * Login payload mapped by Json.NET. Under MemberSerialization.OptIn only the JsonProperty fields
 * are read, each under its snake_case name. Absent ids stay empty strings and absent timestamps
 * stay DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LoginData
    {

        [JsonProperty("level")]
        public int level;

        [JsonProperty("experience")]
        public int experience;

        [JsonProperty("profile_id")]
        public string profileId = string.Empty;

        [JsonProperty("last_cid")]
        public string lastClientId = string.Empty;

        [JsonProperty("active_cid")]
        public string activeClientId = string.Empty;

        [JsonProperty("profile_saved")]
        public DateTime profileSaved = DateTime.MinValue;

        [JsonProperty("link_saved")]
        public DateTime linkSaved = DateTime.MinValue;
    }
}
