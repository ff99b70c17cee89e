/*
 * JSON shape of a remote offer record; only members marked JsonProperty are read or written, and
 * the public link and version expose the Android values while the iOS fields stay protected.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FirebaseSpecialOfferStorage
    {
        [JsonProperty("view")] 
        public string OfferId { get; set; }

        [JsonProperty("ios_link")] 
        protected string FirebaseStorageLinkIos { get; set; }
        
        [JsonProperty("android_link")] 
        protected string FirebaseStorageLinkAndroid { get; set; }

        public string FirebaseStorageLink => FirebaseStorageLinkAndroid;

        [JsonProperty("ios_version")] 
        protected uint OfferIosVersion { get; set; }
        
        [JsonProperty("android_version")] 
        protected uint OfferAndroidVersion { get; set; }

        public uint OfferVersion => OfferAndroidVersion;
        
        [JsonProperty("object_name")] 
        public string WindowName { get; set; }
    }
}
