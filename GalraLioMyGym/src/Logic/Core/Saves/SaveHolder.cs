using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Holds the save the game is launched with. Startup sets it (ProcessSavesCommand,
    /// PrepareInitialSaveCommand), LaunchGameCommand waits for it. A snapshot keeps the player's
    /// own save while another gym is shown, until RestoreSnapshot puts it back.
    /// </summary>
    public class SaveHolder
    {
        private TaskCompletionSource<SaveData> current = new TaskCompletionSource<SaveData>();
        private SaveData snapshot;

        public bool HasSnapshot => snapshot != null;

        /// <summary>
        /// Completes when a save has been set; a save set later replaces the one held. The save
        /// goes to one launch, so the next launch waits for the save set for it.
        /// </summary>
        public async Task<SaveData> RetreiveAsync()
        {
            SaveData save = await current.Task;
            current = new TaskCompletionSource<SaveData>();
            return save;
        }

        public void SetSave(SaveData save)
        {
            if (current.Task.IsCompleted)
            {
                current = new TaskCompletionSource<SaveData>();
            }

            current.SetResult(save);
        }

        public void MakeSnapshot(SaveData save)
        {
            snapshot = save;
        }

        /// <summary>
        /// Makes the snapshot the held save again. Without a snapshot the held save stays.
        /// </summary>
        public void RestoreSnapshot()
        {
            if (snapshot == null)
            {
                return;
            }

            SetSave(snapshot);
            snapshot = null;
        }
    }
}
