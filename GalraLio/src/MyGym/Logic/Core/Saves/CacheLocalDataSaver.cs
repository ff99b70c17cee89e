/*
 * Supplies the temporary cache folder as the location for the shared file-based local data saving.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
