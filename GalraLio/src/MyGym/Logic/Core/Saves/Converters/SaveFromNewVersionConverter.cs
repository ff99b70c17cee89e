/*
 * Handles saves whose version is newer than `Serialization.CurrentVersion` by removing every
 * top-level property except "header". The converter targets `CurrentVersion` + 1.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class SaveFromNewVersionConverter : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version > GalraLio.MyGym.Data.Serialization.CurrentVersion;
        }

        protected override int GoalVersion => GalraLio.MyGym.Data.Serialization.CurrentVersion + 1;

        protected override void ConvertInternal(JObject jObject)
        {
            // The properties are copied to a list first because removing them while iterating
            // `Properties()` directly would change the collection during enumeration.
            var propertiesCopy = jObject.Properties().ToList();

            foreach (JProperty property in propertiesCopy)
            {
                // Example: `{header, Shop, Wallet}` becomes `{header}`.
                if (property.Name != "header")
                {
                    jObject.Remove(property.Name);
                }
            }
        }
    }
}
