#if !JAPAN_AS_USSR && !UNITY_TVOS && (!UNITY_WEBGL || YANDEX_GAMES)
using GalraLio.MyGym.Core.Encryption;
using GalraLio.MyGym.Logic.Core.Saves;
using Newtonsoft.Json;
using UnityEngine;
using FileSystem;

namespace GalraLio.MyGym.Core.Network
{
    public class LocalNetworkData
    {
        [Inject]
        public JsonSerializerSettings JsonSerializerSettings { get; set; }
        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        private byte[] ekBytes;

        [PostConstruct]
        public void Init()
        {
            string resourceName = "Keys/net_data";
            ekBytes = EkBytes(resourceName);
            if (ekBytes != null)
            {
                ekBytes = EncryptionHelper.GK(ekBytes, K.cids, NetworkData.encKeySize / 8);
            }
        }

        public bool TryConvertFromNetworkData()
        {
            try
            {
                string path = ResourcePaths.Network.networkDataFullPath;
                NetworkData data = NetworkData.Load(path, ekBytes, JsonSerializerSettings);
                if (data == null)
                    return false;

                LocallySavedData.InitWithClientId(data.clientID);
                LocallySavedData.SetProfileId(data.profileId);
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        static byte[] EkBytes(string resourceFileName)
        {
            var textAsset = Resources.Load(resourceFileName) as TextAsset;
            return textAsset != null && textAsset.bytes != null && textAsset.bytes.Length >= 8 ? textAsset.bytes : null;
        }
    }
}
#endif
