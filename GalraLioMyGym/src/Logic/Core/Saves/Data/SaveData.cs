/*
 * Base for a loaded save that wraps an optional SaveModel and derives status flags from it.
 */
using JetBrains.Annotations;
using LZ4;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public abstract class SaveData
    {
        public SaveModel Result { get; set; }

        public bool IsEmpty => Result == null;

        /// <summary>
        /// Set only by the parsing constructor; a save built directly from a model reports false.
        /// </summary>
        public bool HasErrors { get; private set; }

        public virtual bool IsLocalSave { get; }

        /// <summary>
        /// False for an empty save, so callers need no null check.
        /// </summary>
        public bool SaveCameFromNewerBuild => Result != null && Result.CameFromNewBuild;

        public virtual bool IsInitial { get; }

        protected SaveData(SaveParsingResult result)
        {
            Result = result.SaveModel;
            HasErrors = result.HasErrors;
        }

        protected SaveData([NotNull] SaveModel model)
        {
            Result = model;
        }
    }
}
