/*
 * Moves saves from version 20 to 21 by reshaping the Club room's blocks and splitting purchased
 * paints into separate wall and floor lists. ProcessRooms runs first and then DivideShop, and each
 * returns early when its section is missing.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class RoomBlocksConverter : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 20;
        }

        public override int GoalVersion => 21;

        protected override void ConvertInternal(JObject jObject)
        {
            ProcessRooms(jObject);
            DivideShop(jObject);
        }

        private void DivideShop(JObject jObject)
        {
            var shoppingData = jObject["Shopping"];
            if (shoppingData == null)
            {
                return;
            }

            // The paints array is also changed in place, so after this method purchasedPaints
            // holds the same items as purchasedFloors.
            var purchasedPaints = shoppingData["purchasedPaints"];
            var paintsArray = (JArray) purchasedPaints;
            
            // The walls list is cloned before the possible append, so it never gets the added 29.
            // For example, [3, 35] gives walls [3, 35] and floors [3, 35, 29].
            shoppingData["purchasedWalls"] = paintsArray.DeepClone();
            if (paintsArray.Any(token => token.Value<int>() == 35))
            {
                paintsArray.Add(29);
            }

            shoppingData["purchasedFloors"] = paintsArray.DeepClone();
        }

        private void ProcessRooms(JObject jObject)
        {
            var clubRoom = jObject["Rooms"]?["roomsData"]?["Club"];
            if (clubRoom == null)
            {
                return;
            }

            var blocks = clubRoom["blocks"]?.AsJEnumerable();
            if (blocks == null)
            {
                return;
            }

            // Each unlocked block is filled with 25 tiles that all use the room's single floorId.
            var floorId = clubRoom["floorId"].Value<int>();
            var index = 0;
            var toRemove = new List<JToken>();

            foreach (var floorToken in blocks)
            {
                if (floorToken["unlocked"].Value<bool>())
                {
                    floorToken["floorTiles"] = new JArray(Enumerable.Repeat(floorId, 25).ToArray());
                    // The index counts a block's position among all blocks, locked ones included.
                    // For example, [unlocked, locked, unlocked] gives indexes 0 and 2, and the
                    // middle block is removed.
                    floorToken["index"] = index;
                }
                else
                {
                    toRemove.Add(floorToken);
                }

                index++;
            }
            
            // Locked blocks are removed only after the loop, because removing tokens while
            // enumerating the same container would break the enumeration.
            toRemove.ForEach(token => token.Remove());
        }
    }
}
