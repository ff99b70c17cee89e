using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    /// <summary>
    /// One step of the save migration (see SaveConverter): it accepts saves of some serialization
    /// versions, changes the save JSON in place and stamps the header with GoalVersion.
    /// </summary>
    public abstract class IncrementalSaveConverter
    {
        /// <summary>Key of the SerializationHeader object in the save JSON.</summary>
        protected const string HeaderKey = "header";

        /// <summary>Key of the version inside the header (SerializationHeader.Version).</summary>
        protected const string VersionKey = "serializationVersion";

        public abstract int GoalVersion { get; }

        protected abstract bool CanConvertFromVersion(int version);

        protected abstract void ConvertInternal(JObject jObject);

        /// <summary>
        /// A save without a readable header version is not converted.
        /// </summary>
        public bool CanConvert(JObject json)
        {
            var version = json?[HeaderKey]?[VersionKey];
            if (version == null || (version.Type != JTokenType.Integer && version.Type != JTokenType.Float))
            {
                return false;
            }

            return CanConvertFromVersion(version.Value<int>());
        }

        public void Convert(JObject json)
        {
            ConvertInternal(json);

            if (json[HeaderKey] is JObject header)
            {
                header[VersionKey] = GoalVersion;
            }
        }
    }
}
