/*
 * Wipes the local account and then quits. It signs out of social networks, clears PlayerPrefs and,
 * if asked, deletes the server account. It then recursively deletes the persistent-data and
 * temporary-cache folders before dispatching QuitFromApp with false.
 */
using System.IO;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Dbg
{
    public class ResetAccountCommand : DebugCommand
    {
        /// <summary>
        /// When false, the server call is skipped and only local data is removed.
        /// </summary>
        [Inject]
        public bool DeleteFromServer { get; set; }

        [Inject]
        public QuitFromApp QuitFromApp { get; set; }

        [Inject]
        public ISocialManager SocialManager { get; set; }

        [Inject]
        public IServerApi ServerApi { get; set; }
        
        protected async override void DebugAction()
        {
            SocialManager.SignOutEveryWhere();

            PlayerPrefs.DeleteAll();

            // The folders are deleted only after this await, so they are still there while the
            // server request runs.
            await TryToRemoveAccountFromServer();

            var persistentData = new DirectoryInfo(Application.persistentDataPath);
            persistentData.Delete(true);

            var temporaryCache = new DirectoryInfo(Application.temporaryCachePath);
            temporaryCache.Delete(true);

            QuitFromApp.Dispatch(false);
        }

        private async Task TryToRemoveAccountFromServer()
        {
            if (!DeleteFromServer)
            {
                return;
            }
            
            await ServerApi.DeleteAccount();
        }
    }
}
