/*
 * Describes the outcome of reading a save. Empty is the default value, with no model and no
 * errors. Corrupted sets HasErrors and also has no model, so IsEmpty is true for both.
 */
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public struct SaveParsingResult
    {
        public static SaveParsingResult Empty => default(SaveParsingResult);
        public static SaveParsingResult Corrupted => new SaveParsingResult()
        {
            HasErrors = true,
        };

        public SaveModel SaveModel { get; set; }
        public bool HasErrors { get; set; }
        public bool IsEmpty => SaveModel == null;
    }
}
