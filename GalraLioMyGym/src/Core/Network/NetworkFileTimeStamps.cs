using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Times that tie a local save file to its copy on the server: the profile it belongs to, the
    /// file's write time, when the server stored it and when this client sent it, and, for a
    /// download, when the server sent it and when it was written here. A time that is not known
    /// keeps the invalid value new DateTime().ToUniversalTime() that the save loader checks for.
    /// </summary>
    public class NetworkFileTimeStamps
    {
        public readonly string profileId;
        public readonly DateTime fileTimeStamp;
        public readonly DateTime uploadServerTimeStamp;
        public readonly DateTime uploadClientTimeStamp;
        public readonly DateTime downloadServerTimeStamp;
        public readonly DateTime downloadClientTimeStamp;

        /// <summary>After an upload: no download times.</summary>
        public NetworkFileTimeStamps(string profileId, DateTime fileTimeStamp, DateTime uploadServerTimeStamp, DateTime uploadClientTimeStamp)
            : this(profileId, fileTimeStamp, uploadServerTimeStamp, uploadClientTimeStamp, new DateTime().ToUniversalTime(), new DateTime().ToUniversalTime())
        {
        }

        [JsonConstructor]
        public NetworkFileTimeStamps(string profileId, DateTime fileTimeStamp, DateTime uploadServerTimeStamp, DateTime uploadClientTimeStamp,
            DateTime downloadServerTimeStamp, DateTime downloadClientTimeStamp)
        {
            this.profileId = profileId;
            this.fileTimeStamp = fileTimeStamp;
            this.uploadServerTimeStamp = uploadServerTimeStamp;
            this.uploadClientTimeStamp = uploadClientTimeStamp;
            this.downloadServerTimeStamp = downloadServerTimeStamp;
            this.downloadClientTimeStamp = downloadClientTimeStamp;
        }

        public override string ToString()
        {
            return $"profile: {profileId}, file: {fileTimeStamp:o}, upload server: {uploadServerTimeStamp:o}, " +
                   $"upload client: {uploadClientTimeStamp:o}, download server: {downloadServerTimeStamp:o}, download client: {downloadClientTimeStamp:o}";
        }
    }
}
