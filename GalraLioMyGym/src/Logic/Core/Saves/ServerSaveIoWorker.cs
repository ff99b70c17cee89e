using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// The "Online" save worker: the player's profile save on the server. The packed save travels
    /// as Base64 text. The key is not sent; the server knows the player by the session's client ID.
    /// </summary>
    public class ServerSaveIoWorker : ISaveIoWorker
    {
        [Inject] public IServerApi ServerApi { get; set; }

        /// <summary>
        /// Null when the server cannot be reached or holds no save for the player.
        /// </summary>
        public async Task<byte[]> Read(string key = null)
        {
            var response = await ServerApi.GetProfileAsync();
            if (!response.IsOk || response.Result == null || string.IsNullOrEmpty(response.Result.save))
            {
                return null;
            }

            return Convert.FromBase64String(response.Result.save);
        }

        public async Task<bool> Write(string key, byte[] data)
        {
            var response = await ServerApi.PostProfileAsync(Convert.ToBase64String(data));
            return response.IsOk;
        }
    }
}
