/*
 * Handles saves whose version is above the current serialization version by removing every
 * top-level property except "header", so newer data is dropped instead of being read by older
 * code.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class SaveFromNewVersionConverter : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version > GalraLio.MyGym.Data.Serialization.CurrentVersion;
        }

        public override int GoalVersion => GalraLio.MyGym.Data.Serialization.CurrentVersion + 1;
        protected override void ConvertInternal(JObject jObject)
        {
            // The properties are copied into a list first, because removing them from jObject
            // while enumerating Properties() directly would change the collection during
            // iteration.
            var notHeader = jObject.Properties().ToList();
            foreach (var jProperty in notHeader)
            {
                if (jProperty.Name != "header")
                {
                    jObject.Remove(jProperty.Name);
                }
            }
        }
    }
}
