/*
 * A Unity-serializable struct pairing a repair prefab with its room size and a wall-equipment
 * flag.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [System.Serializable]
    public struct RepairPrefab
    {
        public RoomCoordinates size;
        public GameObject prefab;
        public bool wallEquipment;
    }
}
