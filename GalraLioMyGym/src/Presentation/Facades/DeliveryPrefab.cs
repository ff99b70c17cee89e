/*
 * A Unity-serializable struct pairing a delivery prefab with its minimum and maximum room size and
 * a wall-equipment flag.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [System.Serializable]
    public struct DeliveryPrefab
    {
        public RoomCoordinates minSize;
        public RoomCoordinates maxSize;
        public GameObject prefab;
        public bool wallEquipment;
    }
}
