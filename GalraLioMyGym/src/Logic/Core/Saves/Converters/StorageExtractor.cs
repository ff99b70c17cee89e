/*
 * Moves saves from version 23 to 24 by copying PlayerProfile.storageData into a new top-level
 * "Storage" section, and leaves the original in place.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class StorageExtractor : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version) => version == 23;
        public override int GoalVersion => 24;
        protected override void ConvertInternal(JObject jObject)
        {
            var storageData = jObject["PlayerProfile"]?["storageData"];
            if (storageData == null)
            {
                return;
            }
            
            // A deep clone gives "Storage" its own token tree, so later changes to one copy do not
            // affect the other.
            var storageClone = storageData.DeepClone();

            jObject["Storage"] = storageClone;
        }
    }
}
