/*
 * Picks a prefab deterministically from an index: multiply if multiplier is positive, take the
 * modulo if modulus is positive, then add shift and wrap by the array length. For example, index
 * 5, multiplier 3, modulus 7, shift 1 and three prefabs give 15, then 1, then prefabs[2]. An empty
 * or null array returns null.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    [Serializable]
    public struct PrefabWithVariations
    {
        public GameObject[] prefabs;
        public int multiplier;
        public int modulus;
        public int shift;

        public GameObject GetVariation(int inputIndex)
        {
            if (prefabs != null && prefabs.Length > 0)
            {
                if (multiplier > 0)
                    inputIndex *= multiplier;
                if (modulus > 0)
                    inputIndex %= modulus;
                return prefabs[(inputIndex + shift) % prefabs.Length];
            }
            return null;
        }
    }
}
