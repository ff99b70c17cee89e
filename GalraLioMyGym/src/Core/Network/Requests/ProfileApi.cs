/*
 * Payload types for saving a profile: the request carries the save and the client time, and the
 * reply carries the server's save time.
 */
using System;
using GalraLio.Utils;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class ProfileApiPostResponseData
    {
        public DateTime profile_saved;

        public ProfileApiPostResponseData(DateTime profile_saved)
        {
            this.profile_saved = profile_saved;
        }

        public ProfileApiPostResponseData()
        {
            // MinValue is what the field holds when nothing in the reply sets it.
            profile_saved = DateTime.MinValue;
        }
    }

    public class ProfileApiPostRequestData
    {
        public string save;

        public DateTime client_time;


        public ProfileApiPostRequestData(string save)
        {
            this.save = save;

            // Stamped at construction, so it records when the payload was built, not when it was
            // sent.
            client_time = DateTime.UtcNow;
        }
    }
}
