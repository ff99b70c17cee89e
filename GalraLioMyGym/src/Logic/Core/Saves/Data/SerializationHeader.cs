/*
 * Header written with each save. It stores the save timestamp under "saveDate" and the
 * serialization version under "serializationVersion".
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public class SerializationHeader
    {
        [JsonProperty("saveDate")]
        public DateTime SaveTimestamp { get; private set; }

        [JsonProperty("serializationVersion")]
        public int Version { get; private set; }

        public SerializationHeader(DateTime saveTimestamp)
        {
            SaveTimestamp = saveTimestamp;
            // The version is never a constructor argument, so a newly built header always carries
            // the current version.
            Version = GalraLio.MyGym.Data.Serialization.CurrentVersion;
        }
    }
}
