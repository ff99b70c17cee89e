/*
 * Holds the client id and profile id that are kept in local storage, and writes them through
 * ILocalDataSaver. Each setter calls TrySave, which writes only once EnableAutoSave has run and
 * the game is not read-only. Values set before auto-save is enabled are therefore written when
 * EnableAutoSave is called. TryRestore passes this object to the saver so the saver can fill it
 * in.
 */
using GalraLio.MyGym.Logics;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class LocallySavedData
    {
        [Inject] public ILocalDataSaver LocalDataSaver { get; set; }
        [Inject] public Game Game { get; set; }

        public string ClientId { get; private set; }
        public string ProfileId { get; private set; }

        private bool saveEnabled;

        public bool TryRestore()
        {
            return LocalDataSaver.TryRestore(this);
        }

        public void EnableAutoSave()
        {
            saveEnabled = true;

            TrySave();
        }

        public void SetProfileId(string profileId)
        {
            Debug.Log($"Setting profile ID to {profileId}");

            ProfileId = profileId;

            TrySave();
        }

        private void TrySave()
        {
            if (!saveEnabled)
            {
                return;
            }

            // Even with auto-save enabled, nothing is written while the game is read-only.
            if (Game.IsReadOnly)
            {
                return;
            }

            LocalDataSaver.Save(this);
        }

        public void InitWithClientId(string clientId)
        {
            ClientId = clientId;

            TrySave();
        }
    }
}
