/*
 * Holds the player's storage: counts per resource type, the current capacity tier and two flags,
 * all persisted through Json.NET. Add and Remove change counts only for resource types present and
 * not disabled in the storage balance table. The read-only properties recompute totals, capacity
 * figures and the upgrade cost from DataTables.instance on every access, with nothing cached.
 * capacityIdx indexes DataTables.instance.storageCapacity, and tier capacityIdx + 1 is the next
 * upgrade. CheckDataIntegrity drops stored resources whose type has since been flagged disabled.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


namespace GalraLio.MyGym.Data.PlayerProfile
{
	[JsonObject(MemberSerialization.OptIn)]
	public class StorageData
	{
		[JsonProperty]
		public int capacityIdx;
		[JsonProperty]
		public bool haveNewItem;
		[JsonProperty]
		public bool wasPlatina;

		[JsonProperty]
		public Dictionary<ResourceType, int> resources = new Dictionary<ResourceType, int>(Enum.GetNames(typeof(ResourceType)).Length);

		//=============================================================================================================
		public int countTotal { get { return GetCountTotal(); } }
		public int countJuices { get { return GetCountJuices(); } } //total juices

		public int capacity { get { return GetCapacity(); } }
		public int capacityOld { get { return GetCapacityOld(); } }
		public int capacityNext { get { return GetCapacityNext(); } }
		/// <summary>
		/// At the last tier capacityNext is 0, so this reads for example "35/0".
		/// </summary>
		public string capacityNextRatioStr { get { return countTotal + "/" + capacityNext; } }
		public string capacityRatioStr { get { return countTotal + "/" + capacity; } }
		public float capacityRatio { get { return GetCapacityRatio(); } }
		public Cost capacityUpgradeCost { get { return GetCapacityUpgradeCost(); } }

		/// <summary>
		/// True while a next tier exists, the same condition under which capacityUpgradeCost is not
		/// null.
		/// </summary>
		public bool canUpdgrade { get { return GetCanUpgrade(); } }


		//=============================================================================================================
		public void Add(ResourceType id, int value)
		{
			BalanceData.StorageBalance.ResourceBalance resourceBalance;
			// A type missing from the balance table or flagged disabled is rejected with an error
			// and nothing changes.
			if (false == DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out resourceBalance) || resourceBalance.disabled)
			{
				Debug.LogError("trying to add wrong resource to storage " + id);
				return;
			}

			// Only positive amounts are stored: the key is created on first add and haveNewItem is
			// set. Zero and negative amounts are only logged.
			if (value > 0)
			{
				if (resources.ContainsKey(id))
				{
					resources[id] += value;
				}
				else
				{
					resources.Add(id, value);
				}
				haveNewItem = true;
			}
			else if (value == 0)
			{
				Debug.LogWarning("StorageData : adding zero value");
			}
			else if (value < 0)
			{
				Debug.LogError("StorageData : can't add negative value");
			}
		}

		//=============================================================================================================
		public void Remove(ResourceType id, int value)
		{
			BalanceData.StorageBalance.ResourceBalance resourceBalance;
			if (false == DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out resourceBalance) || resourceBalance.disabled)
			{
				Debug.LogError("trying to remove wrong resource to storage " + id);
				return;
			}

			if (value > 0)
			{
				if (resources.ContainsKey(id))
				{
					// Removal clamps at zero: holding 5 and removing 8 leaves 0, and the key stays
					// in the dictionary. Removing a type never added does nothing.
					resources[id] = value > resources[id] ? 0 : resources[id] - value;
				}
			}
			else if (value == 0)
			{
				Debug.LogWarning("StorageData : removing zero value");
			}
			else if (value < 0)
			{
				Debug.LogError("StorageData : can't remove negative value");
			}
		}

		//=============================================================================================================
		public int GetResourcesCount(ResourceType type)
		{
			var count = 0;
			// TryGetValue leaves count at 0 when the type is absent.
			resources.TryGetValue(type, out count);
			return count;
		}

		//=============================================================================================================
		private int GetCountTotal()
		{
			int count = 0;
			foreach (var resource in resources)
			{
				BalanceData.StorageBalance.ResourceBalance resourceBalance;
				if (DataTables.instance.balanceData.Storage.Resources.TryGetValue(resource.Key, out resourceBalance))
				{
					// Each unit weighs its capacityCost from the balance table, so 3 units costing
					// 2 each use 6 capacity. Types missing from the table add nothing, while
					// disabled ones still count.
					count += resource.Value * resourceBalance.capacityCost; 
				}
			}
			return count;
		}

		//=============================================================================================================
		private int GetCountJuices()
		{
			int countJuice = 0;
			foreach (var resource in resources)
			{
				// Relies on every juice type being declared at or after ResourceType.Juice_01 in the
				// enum.
				if (resource.Key >= ResourceType.Juice_01)
				{
					// A plain unit count, not weighted by capacityCost as countTotal is.
					countJuice += resource.Value; 
				}
			}
			return countJuice;
		}

		//=============================================================================================================
		private int GetCapacity()
		{
			StorageCapacity[] items = DataTables.instance.storageCapacity;
			// A negative index is logged and reset to 0 in place, so reading capacity can change
			// capacityIdx.
			if (capacityIdx < 0)
			{
				Debug.LogError("storage capacityIdx < 0");
				capacityIdx = 0;
			}

			// An index past the end of the table is clamped to the last tier's capacity.
			if (capacityIdx >= items.Length)
			{
				return items[items.Length - 1].capacity;
			}
			return items[capacityIdx].capacity;
		}

		//-------------------------------------------------------------------------------------------------------------
		private int GetCapacityOld()
		{
			StorageCapacity[] items = DataTables.instance.storageCapacity;
			// Tier 0 has no previous tier, so the old capacity reads as 0.
			if (capacityIdx == 0)
			{
				return 0;
			}

			return items[capacityIdx - 1].capacity;
		}

		//-------------------------------------------------------------------------------------------------------------
		private int GetCapacityNext()
		{
			StorageCapacity[] items = DataTables.instance.storageCapacity;
			// Returns 0 when the current tier is the last one.
			if (capacityIdx + 1 < items.Length)
			{
				return items[capacityIdx + 1].capacity;
			}
		
			return 0;
		}

		//-------------------------------------------------------------------------------------------------------------
		private Cost GetCapacityUpgradeCost()
		{
			StorageCapacity[] items = DataTables.instance.storageCapacity;
			if (capacityIdx < 0)
			{
				Debug.LogError("storage capacityIdx < 0");
				capacityIdx = 0;
			}

			// Cost of moving to the next tier; with 5 tiers and capacityIdx 4 there is none, so
			// null is returned.
			int idx = capacityIdx + 1;
			if (idx >= items.Length)
			{
				return null;
			}
			return CreateCost(items[idx]);
		}

		//-------------------------------------------------------------------------------------------------------------
		private bool GetCanUpgrade()
		{
			if (capacityIdx + 1 >= DataTables.instance.storageCapacity.Length)
			{
				return false;
			}
			return true;
		}

		//-------------------------------------------------------------------------------------------------------------
		private Cost CreateCost(StorageCapacity item)
		{
			Cost cost = new Cost();
			cost.type = Cost.CostType.ResourcesOnly;
			// Only positive amounts become entries, mapping resource_1 to resource_4 onto
			// Storage_01 to Storage_04. A tier with all four at 0 yields a resources-only cost
			// with no entries.
			if (item.resource_1 > 0)
			{
				cost.resources.Add(ResourceType.Storage_01, item.resource_1);
			}
			if (item.resource_2 > 0)
			{
				cost.resources.Add(ResourceType.Storage_02, item.resource_2);
			}
			if (item.resource_3 > 0)
			{
				cost.resources.Add(ResourceType.Storage_03, item.resource_3);
			}
			if (item.resource_4 > 0)
			{
				cost.resources.Add(ResourceType.Storage_04, item.resource_4);
			}
			return cost;
		}

		//=============================================================================================================
		private float GetCapacityRatio()
		{
			// Zero capacity is logged and reported as full (1), so the division below never runs
			// with a zero divisor.
			if (capacity == 0)
			{
				Debug.LogError("Storage capacity can't be zero");
				return 1f;
			}

			// Example: countTotal 30 and capacity 40 give 0.75. Results outside 0 to 1 are logged
			// and clamped.
			float ratio = (float)countTotal / (float)capacity;
			if (ratio < 0)
			{
				Debug.LogError("Storage capacity ratio can't be negative");
				return 0;
			}
			if (ratio > 1)
			{
				Debug.LogWarning("Storage capacity ratio > 1");
				return 1;
			}
			return ratio;
		}

		//=============================================================================================================
		public void CheckDataIntegrity()
		{
			// Если для какого то ресурса стал проставление флаг disabled в таблице BalanceTable.csv
			// то удаляем этот ресурс из этого списка для того чтобы избежать ошибок при дальнейшем получении баланса.
			foreach (var resource in new List<KeyValuePair<ResourceType, int>>(resources))
			{
				// The loop walks a copy of resources, so removing entries from the dictionary
				// inside it does not break enumeration.
				BalanceData.StorageBalance.ResourceBalance resourceBalance;
				// Types absent from the balance table are kept; only those present and disabled
				// are removed.
				if (DataTables.instance.balanceData.Storage.Resources.TryGetValue(resource.Key, out resourceBalance) && resourceBalance.disabled)
				{
					Debug.LogWarningFormat("CheckDataIntegrity: Removing disabled resource '{0}' from resources list.", resource.Key);
					resources.Remove(resource.Key);
				}
			}
		}
	}
}
