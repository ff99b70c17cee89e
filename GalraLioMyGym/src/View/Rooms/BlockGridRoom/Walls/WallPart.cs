/*
 * Tags a spawned wall part with the border sector it was built for, so it can be found on removal.
 */
using JetBrains.Annotations;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public class WallPart : MonoBehaviour
    {
        public BorderSector Sector { get; set; }
    }
}
