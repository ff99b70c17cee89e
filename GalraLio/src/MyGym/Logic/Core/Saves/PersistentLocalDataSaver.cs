/*
 * Keeps the local data file in the persistent data folder and, after each save, asks the platform
 * to exclude it from backups.
 */
using GalraLio.MyGym.Core.PlatformSpecific;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class PersistentLocalDataSaver : FileLocalDataSaver
    {
        [Inject]
        public Platform Platform { get; set; }
        
        protected override string DataLocation
        {
            get { return Application.persistentDataPath; }
        }

        protected override void OnFileSaved()
        {
            Platform.MarkFileAsNonBackUpable(FullPath);
        }
    }
}
