/*
 * Holds the client and profile ids and writes them through the injected saver whenever one
 * changes, but only after auto-save is enabled and while the game is not read-only.
 */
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
            // Restoring before this call sets the ids without rewriting the store, so the first
            // save happens here.
            saveEnabled = true;
            TrySave();
        }

        public void SetProfileId(string profileId)
        {
            ProfileId = profileId;
            TrySave();
        }

        private void TrySave()
        {
            if (!saveEnabled || this.Game.IsReadOnly) return;
            LocalDataSaver.Save(this);
        }

        public void InitWithClientId(string clientId)
        {
            ClientId = clientId;
            TrySave();
        }
    }
}
