/*
 * Sets a "defaultWall" value on every block of the Club room, moving saves from version 21 to 22,
 * and leaves the save untouched when the Club has no "blocks" entry.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class DefaultWallProcessor : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version) => version == 21;
        public override int GoalVersion => 22;
        protected override void ConvertInternal(JObject jObject)
        {
            var clubBlocks = jObject["Rooms"]?["roomsData"]?["Club"]?["blocks"]?.AsJEnumerable();
            if (clubBlocks == null)
            {
                return;
            }

            // Every block receives the Club's single wallId, so after this step each block starts
            // with the room-wide wall value.
            var wall = (int)jObject["Rooms"]?["roomsData"]?["Club"]["wallId"];
            foreach(var block in clubBlocks)
            {
                block["defaultWall"] = wall;
            }
        }
    }
}
