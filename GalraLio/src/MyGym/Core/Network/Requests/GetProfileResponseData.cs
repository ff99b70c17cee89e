/*
 * Carries a profile save string with the client time and the time the profile was saved.
 */
using System;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class GetProfileResponseData
    {
        public string save;
        public DateTime client_time;
        public DateTime profile_saved;

        public GetProfileResponseData(string save, DateTime client_time, DateTime profileSaved)
        {
            this.save = save;
            this.client_time = client_time;
            profile_saved = profileSaved;
        }

        /// <summary>
        /// Without arguments it gives an empty save, with both times set to DateTime.MinValue.
        /// </summary>
        public GetProfileResponseData()
        {
            this.save = string.Empty;
            this.client_time = DateTime.MinValue;
            this.profile_saved = DateTime.MinValue;
        }
    }
}
