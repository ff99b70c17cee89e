/*
 * File-based local data saver under Unity's persistent data path; after each save it asks the
 * injected Platform to mark the saved file as non-backupable.
 */
using Fabric.Crashlytics;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.PlatformSpecific;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    [UsedImplicitly]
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
