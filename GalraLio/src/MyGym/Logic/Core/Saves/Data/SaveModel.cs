/*
 * Holds a loaded save as a header and a list of components. It tells whether the save was written
 * by a newer version and summarises level, experience and save time.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public class SaveModel
    {
        public SaveModel( SerializationHeader header, List<IComponentSave> components )
        {
            Header = header;
            Components = components;
        }

        public SerializationHeader Header { get; }

        public List<IComponentSave> Components { get; private set; }

        /// <summary>
        /// Stored version 19 against current 18 gives true. The header constructor stamps the
        /// current version, so only a header read from JSON can be newer.
        /// </summary>
        public bool CameFromNewBuild => Header.Version > Serialization.CurrentVersion;

        public SaveMetaInfo Meta()
        {
            // First throws if no ProfileSaveModel is present, so Meta needs the profile component.
            var profile = Components.OfType<ProfileSaveModel>().First();
            var meta = new SaveMetaInfo();
            meta.LastSave = Header.SaveTimestamp;
            meta.Exp = profile.data.experience;
            meta.Level = profile.data.level;
            return meta;
        }
    }

    public class SaveMetaInfo
    {
        public int Level { get; set; }

        public int Exp { get; set; }

        public DateTime LastSave { get; set; }
    }

    public class SerializationHeader
    {
        public SerializationHeader( DateTime saveTimestamp )
        {
            SaveTimestamp = saveTimestamp;
            // Every header built in code gets the current version; a stored value arrives through
            // the private setter during deserialization.
            Version = Serialization.CurrentVersion;
        }

        [JsonProperty("saveDate")]
        public DateTime SaveTimestamp { get; private set; }

        [JsonProperty("serializationVersion")]
        public int Version { get; private set; }
    }
}
