using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data.PlayerProfile
{
    /// <summary>
    /// The storage's contents and level: how many of each storable resource it holds, and the
    /// capacity level (an index into the storage capacity table). Saved as a StorageSaveModel.
    /// </summary>
    public class StorageData
    {
        public int capacityIdx;
        public Dictionary<StorableType, int> resources = new Dictionary<StorableType, int>();

        public StorageData()
        {
        }

        public StorageData(StorageSaveModel save)
        {
            if (save == null)
                return;
            capacityIdx = save.capacityIdx;
            if (save.resources != null)
                foreach (var resource in save.resources.Where(r => r.Key != null && r.Value > 0))
                    resources[resource.Key] = resource.Value;
        }

        public StorageSaveModel Serialize()
        {
            return new StorageSaveModel
            {
                capacityIdx = capacityIdx,
                resources = new Dictionary<StorableType, int>(resources)
            };
        }

        /// <summary>All stored units together.</summary>
        public int countTotal => resources.Values.Sum();

        /// <summary>The capacity of the current level (the last level's past the end of the table).</summary>
        public int capacity
        {
            get
            {
                StorageCapacity[] items = DataTables.instance.storageCapacity;
                if (capacityIdx < 0)
                {
                    Debug.LogError("storage capacityIdx < 0");
                    capacityIdx = 0;
                }
                return capacityIdx >= items.Length ? items[items.Length - 1].capacity : items[capacityIdx].capacity;
            }
        }

        /// <summary>The capacity of the next level; 0 at the top level.</summary>
        public int capacityNext
        {
            get
            {
                StorageCapacity[] items = DataTables.instance.storageCapacity;
                return capacityIdx + 1 < items.Length ? items[capacityIdx + 1].capacity : 0;
            }
        }

        /// <summary>How full the storage is, from 0 to 1 (a zero capacity counts as full).</summary>
        public float capacityRatio
        {
            get
            {
                int cap = capacity;
                if (cap <= 0)
                {
                    Debug.LogError("Storage capacity can't be zero");
                    return 1f;
                }
                return Mathf.Clamp01((float)countTotal / cap);
            }
        }

        public bool canUpdgrade => capacityIdx + 1 < DataTables.instance.storageCapacity.Length;

        /// <summary>
        /// The price of the next level: saws, production helmets, ink and hammers (resource_1..4 of
        /// the next level's row); null at the top level.
        /// </summary>
        public Cost capacityUpgradeCost
        {
            get
            {
                if (!canUpdgrade)
                    return null;
                StorageCapacity item = DataTables.instance.storageCapacity[capacityIdx + 1];
                var cost = new Cost { type = Cost.CostType.ResourcesOnly };
                cost.AddResource(Storable.OfType<Saw>(), item.resource_1);
                cost.AddResource(Storable.OfType<ProductionHelmet>(), item.resource_2);
                cost.AddResource(Storable.OfType<Ink>(), item.resource_3);
                cost.AddResource(Storable.OfType<Hammer>(), item.resource_4);
                return cost;
            }
        }

        /// <summary>Adds units of a resource; a count of zero or less changes nothing.</summary>
        public void Add(StorableType id, int value)
        {
            if (id == null || value <= 0)
            {
                if (value < 0)
                    Debug.LogError("StorageData : can't add negative value");
                return;
            }
            resources.TryGetValue(id, out var had);
            resources[id] = had + value;
        }

        public int GetResourcesCount(StorableType type)
        {
            if (type == null)
                return 0;
            resources.TryGetValue(type, out var count);
            return count;
        }
    }
}
