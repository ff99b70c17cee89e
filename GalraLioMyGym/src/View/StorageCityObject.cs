/*
 * Shows pallets on a storage building according to how full it is, with each pallet having its own
 * fill threshold.
 */
namespace GalraLio.MyGym.View
{
    using System;
    using InspectorHelpers;
    using UnityEngine;

    public class StorageCityObject : MonoBehaviour
    {
        [Serializable]
        public struct PalletInfo
        {
            [Range(0f,1f)]
            public float capacityRatioToShow;
            public GameObject palletObject;
        }

        [ReorderableList]
        public PalletInfo[] pallets;

        private void Awake()
        {
            // All pallets start hidden until the first update.
            foreach (var p in pallets)
            {
                if (p.palletObject != null)
                {
                    p.palletObject.SetActive(false);
                }
            }
        }

        public void OnStorageUpdated(float capacityRatio)
        {
            if (pallets != null)
            {
                foreach (var p in pallets)
                {
                    if (p.palletObject != null)
                    {
                        // Each pallet is shown once the ratio reaches its threshold. With
                        // thresholds 0.25, 0.5 and 0.75, a ratio of 0.6 shows the first two.
                        p.palletObject.SetActive(capacityRatio >= p.capacityRatioToShow);
                    }
                }
            }
        }
    }
}
