/*
 * An inert IStorage that holds nothing and refuses every change. Its properties keep their default
 * values and counts are zero. Spends, adds and upgrades return false, and queries return empty
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Storables {
    public class StorageStub : IStorage {
        /// <summary>
        /// These get-only properties have no setter or constructor, so they stay at false, 0, 0f
        /// and a null Cost.
        /// </summary>
        public bool IsFull { get; }
        public bool CanCollect { get; }
        public int Capacity { get; }
        public int CapacityNext { get; }
        public bool CanUpgrade { get; }
        public int CapacityAvailable { get; }
        public int CountTotal { get; }
        public float CapacityRatio { get; }
        public Cost CapacityUpgradeCost { get; }
        /// <summary>
        /// Stored but never read by this class.
        /// </summary>
        public Func<bool> OverCapActivator { get; set; }

        public Dictionary<StorableType, int> Storables {
            get { return new Dictionary<StorableType, int>(); }
        }

        public bool BuyNextUpgrade() {
            return false;
        }

        /// <summary>
        /// Refuses even an empty request, whereas Storage accepts one.
        /// </summary>
        public bool CanAcceptResourcesCompletely(Dictionary<StorableType, int> requiredResources) {
            return false;
        }

        public int GetResourcesCount(StorableType type) {
            return 0;
        }

        public Cost GetExtraBucksPrice(ItemPrice cost, Dictionary<StorableType, int> outlackRes = null, bool includeCoins = true) {
            // Returns the same bucks-only amount of 10000 whatever cost is passed, and never fills
            // outlackRes.
            return new Cost(Cost.CostType.BucksOnly, 10000);
        }

        public bool SpendResource(StorableType id, SpendingInfo info, int count = 1, bool force = false, bool buyWithConvertion = false) {
            return false;
        }

        public bool AddResource(StorableType id, int value, bool force, SpendingInfo info) {
            return false;
        }

        public Dictionary<StorableType, int> GetResourcesShortage(Dictionary<StorableType, int> requiredResources) {
            return new Dictionary<StorableType, int>();
        }

        /// <summary>
        /// Returns false even for an empty dictionary, where Storage returns true.
        /// </summary>
        public bool CanSpendResources(Dictionary<StorableType, int> resources) {
            return false;
        }
    }
}
