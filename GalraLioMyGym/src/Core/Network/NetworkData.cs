#if !JAPAN_AS_USSR && !UNITY_TVOS && (!UNITY_WEBGL || YANDEX_GAMES)
using GalraLio.MyGym.Core.Encryption;
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using Debug = GalraLio.Debug;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using UnityEngine.Scripting;

namespace GalraLio.MyGym.Core.Network
{
    [Preserve]
[JsonObject(MemberSerialization.OptIn)]
    public class NetworkData
    {
        public static readonly int encKeySize = 128;

        [JsonProperty]
        public string clientID { get; private set; }

        [JsonProperty]
        public string profileId { get; private set; }

        public bool dirty { get; private set; }

        public NetworkData(string clientID)
        {
            this.clientID = clientID;
        }

        [JsonConstructor]
        protected NetworkData()
        {
        }

        public void SetClientID(string clientID)
        {
            if (this.clientID != clientID)
            {
                this.clientID = clientID;
                dirty = true;
            }
        }

        public void SetProfileId(string profileId)
        {
            if (this.profileId != profileId)
            {
                this.profileId = profileId;
                dirty = true;
            }
        }
        

        public static NetworkData Load(string filePath, byte[] ekBytes, JsonSerializerSettings jsonSerializerSettings)
        {
            NetworkData data = null;

            try
            {
                Debug.Log($"{Application.temporaryCachePath}");            
                Debug.Log($"{Application.persistentDataPath}");
                Debug.LogFormat("Network data file path: '{0}'", filePath);
                var file = new FileInfo(filePath);
                if (file.Exists)
                {
                    Debug.LogWarning("File exists!");
                    if (file.Length > (encKeySize / 8))
                    {
                        using (FileStream fileStream = File.OpenRead(filePath))
                        {
                            using (CryptoStream cryptoStream = EncryptionHelper.Decryptor(ekBytes, fileStream, encKeySize))
                            {
                                using (var ms = new MemoryStream((int)fileStream.Length))
                                {
                                    int nextByte = -1;
                                    while ((nextByte = cryptoStream.ReadByte()) >= 0)
                                    {
                                        ms.WriteByte((byte)nextByte);
                                    }
                                    ms.Seek(0, SeekOrigin.Begin);
                                    using (BsonReader bsonReader = new BsonReader(ms, false, DateTimeKind.Utc))
                                    {
                                        JsonSerializer serializer = JsonSerializer.Create(jsonSerializerSettings);
                                        data = serializer.Deserialize<NetworkData>(bsonReader);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("Network data file '{0}' is too short, ignoring it: {1}.",
                            filePath, file.Length);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
            return data;
        }
    }
}
#endif
