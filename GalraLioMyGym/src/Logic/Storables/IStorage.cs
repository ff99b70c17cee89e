/*
 * Declares resource storage: counts per storable type, a capacity with its next level, upgrade
 * cost and fill ratio, and checks for whether resources fit or can be spent. Adding and spending
 * take SpendingInfo and a force flag, and spending can also convert through buyWithConvertion. For
 * resources a caller lacks, it returns the shortage and an extra bucks price.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;

namespace GalraLio.MyGym.Logic.Storables
{
    public interface IStorage
    {
        Dictionary<StorableType, int> Storables { get; }

        bool IsFull { get; }
        bool CanCollect { get; }
        int Capacity { get; }
        int CapacityNext { get; }
        bool CanUpgrade { get; }
        int CapacityAvailable { get; }
        int CountTotal { get; }
        float CapacityRatio { get; }
        Cost CapacityUpgradeCost { get; }
        /// <summary>
        /// Set-only: callers supply a bool function, and there is no getter to read it back.
        /// </summary>
        Func<bool> OverCapActivator{ set; }


        bool BuyNextUpgrade();
        bool CanAcceptResourcesCompletely(Dictionary<StorableType, int> requiredResources);
        
        int GetResourcesCount(StorableType type);
        /// <summary>
        /// outlackRes is optional and includeCoins is true unless the caller passes false.
        /// </summary>
        Cost GetExtraBucksPrice(ItemPrice cost, Dictionary<StorableType, int> outlackRes = null, bool includeCoins = true);

        /// <summary>
        /// count defaults to 1; force and buyWithConvertion default to false.
        /// </summary>
        bool SpendResource(StorableType id, SpendingInfo info, int count = 1, bool force = false, bool buyWithConvertion = false);

        bool AddResource(StorableType id, int value, bool force, SpendingInfo info);
        Dictionary<StorableType, int> GetResourcesShortage(Dictionary<StorableType, int> requiredResources);

        bool CanSpendResources(Dictionary<StorableType, int> resources);
    }
}
