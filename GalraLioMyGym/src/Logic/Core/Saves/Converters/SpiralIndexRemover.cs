/*
 * Moves saves from version 24 to 25 by adding an explicit "coordinates" object to each Club block,
 * derived from the block's legacy spiral "index". The "index" field itself stays in place.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Utils;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class SpiralIndexRemover : IncrementalSaveConverter
    {
        /// <summary>
        /// This map is filled on every conversion with the same keys, so a second run overwrites
        /// the entries instead of adding to them.
        /// </summary>
        IDictionary<int, RoomCoordinates> map = new Dictionary<int, RoomCoordinates>();
        protected override bool CanConvertFromVersion(int version) => version == 24;
        public override int GoalVersion => 25;
        protected override void ConvertInternal(JObject jObject)
        {
            PrepareConvertionMap();
            var clubBlocks = jObject["Rooms"]?["roomsData"]?["Club"]?["blocks"]?.AsJEnumerable();
            if (clubBlocks == null)
            {
                return;
            }

            foreach(var block in clubBlocks)
            {
                var index = (int)block["index"];
                // The lookup expects each stored index to be one produced by the 6×10 grid built
                // below.
                var coordinates = map[index];
                block["coordinates"] = JObject.FromObject(coordinates);
            }
        }

        private void PrepareConvertionMap()
        {
            // The grid has 6 cells along x and 10 along y, which gives 60 cells, each mapped from
            // its ToSpiralBlockIndex value back to (x, y).
            var clubDimensions = new RoomCoordinates(6, 10);
            for (var x = 0; x < clubDimensions.x; x ++)
            {
                for (var y = 0; y < clubDimensions.y; y ++)
                {
                    var coordinates = new RoomCoordinates(x, y);
                    var legacyIndex = coordinates.ToSpiralBlockIndex(clubDimensions);
                    map[legacyIndex] = coordinates;
                }
            }
        }
    }
}
