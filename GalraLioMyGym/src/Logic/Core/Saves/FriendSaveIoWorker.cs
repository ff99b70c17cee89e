/*
 * Supplies another player's save data for reading, keyed by player id. A null key throws. One
 * fixed key reads a bundled text resource and returns its text encoded as UTF-16
 * (Encoding.Unicode) bytes, or null if the resource is absent. Every other key is fetched through
 * ServerApi. Write always throws.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class FriendSaveIoWorker : ISaveIoWorker
    {
        [Inject("Offline")]
        public ISaveIoWorker LocalWorker { get; set; }

        [Inject] public IServerApi ServerApi { get; set; }

        public async Task<byte[]> Read(string key = null)
        {
            if (key == null)
            {
                throw new Exception("Can not read friends save, pid is null");
            }

            if (key == "598dd5e2db2900148a31e5a0")
            {
                var saveResName = "Saves/savegame_demo";
                var saveResource = Resources.Load(saveResName) as TextAsset;
                if (saveResource == null)
                {
                    return null;
                }

                // The bundled resource is returned directly and never reaches the server.
                return Encoding.Unicode.GetBytes(saveResource.text);
            }

            ApiResponse<DownloadFriendSaveStatus, byte[]> response = await ServerApi.GetFriendsSave(key);

            // Only the byte payload of the response is passed back to the caller.
            return response.Result;
        }

        public Task<bool> Write(string key, byte[] data)
        {
            throw new Exception("Saving your friends savefile is forbidden");
        }
    }
}
