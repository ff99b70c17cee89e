/*
 * Describes a price as a CostType plus a coin or bucks amount, a level, and a map of storable
 * resources to counts. Constructors build a cost by copying another cost, from a typed amount,
 * from a legacy type string, or from a single resource, and AddResource accumulates more
 * resources. isFree, GetAllAmount and ToItemPrice all branch on type, so the fields that matter
 * depend on it: value for coin and bucks costs, resources for resource costs, and both for the
 * mixed kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Opt-in serialization writes only members marked JsonProperty, so Icon and resourceType never
    /// reach JSON.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public sealed class Cost
    {
        public enum CostType
        {
            None,
            CoinsOnly,
            BucksOnly,
            ResourcesOnly,
            ResourcesAndCoins,
        }

        /// <summary>
        /// A coin or bucks cost is free at value 0. A resource cost is free when it lists no
        /// resources, whatever their counts, and a mixed cost only when both of these hold.
        /// </summary>
        public bool isFree
        {
            get
            {
                switch (type)
                {
                    case CostType.None:
                        return true;
                    case CostType.CoinsOnly:
                    case CostType.BucksOnly:
                        return value == 0;
                    case CostType.ResourcesOnly:
                        return resources.Count == 0;
                    case CostType.ResourcesAndCoins:
                        return value == 0 && resources.Count == 0;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Any type other than CoinsOnly, including None and the resource kinds, yields the bucks
        /// sprite.
        /// </summary>
        [CanBeNull]
        [JsonIgnore]
        public Sprite Icon => type == CostType.CoinsOnly
            ? SingletonResource<GUICollections>.instance.GetSpriteCoins()
            : SingletonResource<GUICollections>.instance.GetSpriteBucks();

        /// <summary>
        /// Cost Type determined only one of type value - coins, fb or item
        /// </summary>
        [JsonProperty]
        public CostType type = CostType.None;
        [JsonProperty]
        public int value = 0;
        [JsonProperty]
        public int level = 0;
        [JsonProperty]
        public Dictionary<StorableType, int> resources = new Dictionary<StorableType, int>();
        public StorableType resourceType => GetResourceType();

        public Cost()
        {
        }

        /// <summary>
        /// The copy gets its own dictionary, so adding resources to it leaves the other cost's map
        /// unchanged.
        /// </summary>
        public Cost(Cost other)
        {
            type = other.type;
            value = other.value;
            level = other.level;
            resources = new Dictionary<StorableType, int>(other.resources);
        }

        public Cost(CostType type, int value, int level = 0)
        {
            this.type = type;
            this.value = value;
            this.level = level;
        }

        /// <summary>
        /// Use it on respect that Quick Kpi Configs have old enums with wrong format of value - "Coins" and not "CoinsOnly"
        /// </summary>
        public Cost(string type, int value, int level = 0)
        {
            // Only the two legacy strings are accepted. For any other string the type is None, an
            // error is logged, and value and level keep their 0 defaults. For example, ("Coins",
            // 50) gives a CoinsOnly cost of 50.
            switch (type)
            {
                case "Coins":
                    this.type = CostType.CoinsOnly;
                    break;
                case "Bucks":
                    this.type = CostType.BucksOnly;
                    break;
                default:
                    this.type = CostType.None;
                    Debug.LogError("Wrong cost type in constructor");
                    return;
            }

            this.value = value;
            this.level = level;
        }

        /// <summary>
        /// value is also set to the count, but for ResourcesOnly both GetAllAmount and isFree read
        /// the dictionary instead.
        /// </summary>
        public Cost(StorableType res, int value)
        {
            this.value = value;
            type = CostType.ResourcesOnly;
            resources.Add(res, value);
            level = 0;
        }

        public void AddResource(StorableType id, int count = 1)
        {
            // Unknown ids and non-positive counts are dropped, and a repeated id adds to its
            // count, so adding 2 and then 3 of one id stores 5.
            if (id.IsUnknown || count <= 0)
                return;

            if (resources.ContainsKey(id))
                resources[id] += count;
            else
                resources.Add(id, count);
        }

        public override string ToString()
        {
            return PrintHelper.FormatCurrencyAmount(value);
        }

        /// <summary>
        /// Sums the counts of active resources only; inactive keys are skipped.
        /// </summary>
        public int ResourceCount()
        {
            return resources.Where(r => r.Key.IsActive)
                .Select(r => r.Value)
                .Sum();
        }

        /// <summary>
        /// Yields the first key in the dictionary's enumeration order, or the default StorableType
        /// when the map is empty.
        /// </summary>
        private StorableType GetResourceType()
        {
            return resources.Select(r => r.Key).FirstOrDefault();
        }

        /// <summary>
        /// A mixed cost adds coins to the active resource counts: value 100 with 3 of an active
        /// resource and 2 of an inactive one gives 103. An undefined enum value throws.
        /// </summary>
        public int GetAllAmount()
        {
            switch (type)
            {
                case CostType.None:
                case CostType.CoinsOnly:
                case CostType.BucksOnly:
                    return value;
                case CostType.ResourcesOnly:
                    return ResourceCount();
                case CostType.ResourcesAndCoins:
                    return value + ResourceCount();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Resource entries are rebuilt from the dictionary, and a null dictionary becomes an empty
        /// list. None yields a default ItemPrice, and every other type carries the level over.
        /// </summary>
        public ItemPrice ToItemPrice()
        {
            switch (type)
            {
                case CostType.None:
                    return new ItemPrice();
                case CostType.CoinsOnly:
                    return new ItemPrice(new Coins(value), level);
                case CostType.BucksOnly:
                    return new ItemPrice(new FitBucks(value), level);
                case CostType.ResourcesOnly:
                    return new ItemPrice
                        {
                            Level = level,
                            Resources = resources?.Select(pair => new Resource(pair.Key, pair.Value)).ToList() 
                                        ?? new List<Resource>()
                        };
                case CostType.ResourcesAndCoins:
                    return new ItemPrice(new Coins(value), level)
                        {
                            Resources = resources?.Select(pair => new Resource(pair.Key, pair.Value)).ToList() 
                                        ?? new List<Resource>()
                        };
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
