/*
 * Holds advertisement state that Newtonsoft.Json serializes by its fields: seconds left in the
 * current period, which SpendTime lowers without clamping, and a count of watched videos.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Advertisements
{
    [JsonObject(MemberSerialization.Fields)]
    public class AdvertisementsData
    {
        public float curPeriodTimeLeft;
        public int videoWatchedCount;
      
        public AdvertisementsData()
        {
            curPeriodTimeLeft = 0f;
            videoWatchedCount = 0;
        }

        public void SpendTime(float seconds)
        {
            curPeriodTimeLeft -= seconds;
        }
    }
}
