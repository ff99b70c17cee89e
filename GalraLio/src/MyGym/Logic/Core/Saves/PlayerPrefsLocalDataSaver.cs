/*
 * Keeps the client and profile ids as two PlayerPrefs strings instead of a file.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class PlayerPrefsLocalDataSaver : ILocalDataSaver
    {
        private const string ClientIdKey = "local:cid";
        private const string ProfileIdKey = "local:pid";
        
        public bool TryRestore(LocallySavedData data)
        {
            // The client id key alone decides success, so a missing profile id still counts as
            // restored.
            if (PlayerPrefs.HasKey(ClientIdKey))
            {
                Restore(data);
                return true;
            }
            return false;
        }

        public void Save(LocallySavedData data)
        {
            // No PlayerPrefs.Save call follows, so the values reach disk whenever Unity next
            // writes preferences.
            PlayerPrefs.SetString(ClientIdKey, data.ClientId);
            PlayerPrefs.SetString(ProfileIdKey, data.ProfileId);
        }

        private void Restore(LocallySavedData data)
        {
            var localId = PlayerPrefs.GetString(ClientIdKey);
            data.InitWithClientId(localId);
            if (PlayerPrefs.HasKey(ProfileIdKey))
            {
                data.SetProfileId(PlayerPrefs.GetString(ProfileIdKey));
            }
        }
    }
}
