/*
 * File-based local data saver that keeps its file under Unity's temporary cache path.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class CacheLocalDataSaver : FileLocalDataSaver
    {
        protected override string DataLocation
        {
            get { return Application.temporaryCachePath; }
        }
    }
}
