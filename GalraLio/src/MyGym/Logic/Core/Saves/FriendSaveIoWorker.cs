/*
 * Reads another player's save for viewing: one fixed id is served from a bundled text resource,
 * and any other id is fetched from the server. Writing is refused.
 */
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Shared;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves {
    
    public class FriendSaveIoWorker : ISaveIoWorker {

        //Special player ID, that allows downloading
        //the demo save from the resources
        private const string PlayerIdForDemoSave = "598dd5e2db2900148a31e5a0";

        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject] public IServerApi ServerApi { get; set; }

        public async System.Threading.Tasks.Task<byte[]> Read(string key = null) {
            if (key == null) {
                throw new System.Exception("Can not read friends save, pid is null");
            }
            // The demo id never reaches the server, and a missing resource yields null rather than
            // an error.
            if (key == PlayerIdForDemoSave) {
                var demoSavePath = "Saves/savegame_demo";
                var resFile = Resources.Load(demoSavePath) as TextAsset;
                return resFile == null ? null : System.Text.Encoding.Unicode.GetBytes(resFile.text);
            }

            var friendSaveResult = await ServerApi.GetFriendsSave(key);
            return friendSaveResult.Result;
        }

        public System.Threading.Tasks.Task<bool> Write(string key, byte[] data) {
            // Throws synchronously instead of returning a faulted task, so callers see it at the
            // call itself.
            throw new System.Exception("Saving your friends savefile is forbidden");
        }
    }
}
