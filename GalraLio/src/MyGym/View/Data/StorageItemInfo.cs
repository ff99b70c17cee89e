/*
 * Wraps one storage resource and its count for display. The name, icon, hint title and hint
 * description are looked up again from the shared data tables and icon collection each time those
 * properties are read. GetItems filters a sequence of resource/count pairs against the storage
 * balance table. It drops entries with no balance row, rows that are disabled or hidden, and, when
 * a category is given, rows of any other category. Sorting through CompareTo puts larger counts
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.View.Data
{
    public class StorageItemInfo : IComparable<StorageItemInfo>
    {
        
        public StorageItemInfo(PlayerProfile.ResourceType id, int count)
        {
            this.id = id;
            this.count = count;
        }

        public PlayerProfile.ResourceType id { get; private set; }
        public int count { get; set; }

        public string name { get { return GetName(); } }
        public Sprite sprite { get { return GetSprite(); } }

        public string hintTitle { get { return GetTitle(); } }
        public string hintDesc { get { return GetHint(); } }

        
        /// <summary>
        /// Orders by count, largest first. Example: other.count 5 minus this.count 2 gives 3, so
        /// this item sorts after other.
        /// </summary>
        int IComparable<StorageItemInfo>.CompareTo(StorageItemInfo other)
        {
            return other.count - this.count;
        }
        /// <summary>
        /// This is a lazy iterator. Nothing is filtered until the result is enumerated, and the
        /// balance table is read at that time rather than at the call. A null category accepts
        /// every resource that is enabled and not hidden.
        /// </summary>
        public static IEnumerable<StorageItemInfo> GetItems(IEnumerable<KeyValuePair<PlayerProfile.ResourceType, int>> resources, string category = null)
        {
            foreach (var item in resources)
            {
                StorageBalance.ResourceBalance resBalanceMeta;
                // A resource with no row in the storage balance table is skipped silently.
                if (DataTables.instance.balanceData.Storage.Resources.TryGetValue(item.Key, out resBalanceMeta))
                {
                    if (!resBalanceMeta.disabled && resBalanceMeta.hidden == false)
                    {
                        // && binds tighter than ||, so the test reads as "the category matches" or
                        // "no category was given".
                        if (category != null && resBalanceMeta.category == category ||
                            category == null)
                        {
                            yield return new StorageItemInfo(item.Key, item.Value);
                        }
                    }
                }
            }
        }

        private string GetHint()
        {
            // Searches resourcesInfo linearly on every read of hintDesc. A missing entry returns
            // an empty string without logging, unlike GetTitle.
            var info = DataTables.instance.resourcesInfo.FirstOrDefault(i => i.resourceId == id);
            if (info == null)
            {
                return string.Empty;
            }
            else
            {
                return Loc.Get(info.resourceDescriptiontLocId);
            }
        }

        private string GetTitle()
        {
            // Uses the same lookup as GetHint, but a missing entry is logged as an error before
            // the empty title is returned.
            var info = DataTables.instance.resourcesInfo.FirstOrDefault(i => i.resourceId == id); ;
            if (info == null)
            {
                Debug.LogError("No entry in ResourceInfo for " + id + " (Assign this bug to Sam)");
                return string.Empty;
            }
            else
            {
                return Loc.Get(info.resourceNameLocId);
            }
        }

        private string GetName()
        { 
            // The numeric value of the resource enum is used as an index into storageIcons.items.
            // That list's order must therefore follow the enum's values.
            return UI.GUICollections.instance.storageIcons.items[(int)id].name;
        }

        private Sprite GetSprite()
        {
            // Uses the same enum-as-index lookup as GetName, so both need an icon entry for every
            // resource id.
            return UI.GUICollections.instance.storageIcons.items[(int)id].sprite;
        }
    }
}
