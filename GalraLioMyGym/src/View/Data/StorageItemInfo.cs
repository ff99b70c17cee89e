/*
 * Wraps a storable type and a count for display, taking its name, icon, hint title and description
 * from Storable lookups by type. GetItems keeps only the type-count pairs whose type has a
 * resource entry in the storage balance table, and sorting uses the count.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.View.Data
{
    public class StorageItemInfo : IComparable<StorageItemInfo>
    {
        public StorableType id { get; private set; }
        public int count { get; set; }

        public string name { get { return id.Id; } }
        public Sprite sprite { get { return Storable.GetIcon(id); } }
        public string hintTitle { get { return Storable.Name(id); } }
        public string hintDesc { get { return Storable.Description(id); } }

        public StorageItemInfo(StorableType id, int count)
        {
            this.id = id;
            this.count = count;
        }

        /// <summary>
        /// Orders by count, largest first: with counts 5 and 2, the item with 5 gets a negative
        /// result and sorts ahead.
        /// </summary>
        int IComparable<StorageItemInfo>.CompareTo(StorageItemInfo other)
        {
            return other.count - this.count;
        }

		public static IEnumerable<StorageItemInfo> GetItems(IEnumerable<KeyValuePair<StorableType, int>> resources)
		{
			foreach (var item in resources)
			{
				GalraLio.MyGym.Data.BalanceData.StorageBalance.ResourceBalance resBalanceMeta;
				if (DataTables.instance.balanceData.Storage.Resources.TryGetValue(item.Key, out resBalanceMeta)) {
					yield return new StorageItemInfo(item.Key, item.Value);
				}
			}
		}
    }
}
