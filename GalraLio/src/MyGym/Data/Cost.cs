/*
 * Price or reward value made of a type, an amount, a level and a resource-count map, and only
 * these four fields are written to JSON because serialization is opt-in. Constructors build it
 * from a type, from type text, from a single resource, as a copy or as the merge of two costs.
 * AddResource is the shared path that sums counts per resource. isFree, Icon and valueString read
 * the type and amount, while the static helpers convert resource and coin prices to bucks through
 * DataTables.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Newtonsoft.Json;

using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Data
{
	[System.Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class Cost
	{
		public enum CostType
		{
			None,
			CoinsOnly,
			BucksOnly,
			ResourcesOnly,
			ResourcesAndCoins
		}

		[JsonProperty] public CostType type;
		[JsonProperty] public int      value;
		[JsonProperty] public int      level;
		[JsonProperty] public Dictionary<PlayerProfile.ResourceType, int> resources = new Dictionary<PlayerProfile.ResourceType, int>();

		public Cost()
		{
		}

		/// <summary>
		/// The resource map is copied, so later AddResource calls on either cost don't affect the
		/// other.
		/// </summary>
		public Cost(Cost other)
		{
			type = other.type;
			value = other.value;
			level = other.level;
			resources = new Dictionary<PlayerProfile.ResourceType, int>(other.resources);
		}

		/// <summary>
		/// Merging sums value, keeps the lower level and adds counts per resource through
		/// AddResource, e.g. {A:2} plus {A:3, B:1} gives {A:5, B:1}; the result is always
		/// ResourcesAndCoins.
		/// </summary>
		public Cost(Cost other1, Cost other2)
		{
			type      = CostType.ResourcesAndCoins;
			value     = other1.value + other2.value;
			level     = System.Math.Min(other1.level, other2.level);
			foreach (KeyValuePair<PlayerProfile.ResourceType, int> pair in other1.resources)
				AddResource(pair.Key, pair.Value);
			foreach (KeyValuePair<PlayerProfile.ResourceType, int> pair in other2.resources)
				AddResource(pair.Key, pair.Value);
		}

		public Cost(CostType type, int value, int level)
		{
			this.type = type;
			this.value = value;
			this.level = level;
		}

		/// <summary>
		/// Only "Coins" and "Bucks" are accepted; any other text logs an error and returns early,
		/// leaving type None with value and level at 0.
		/// </summary>
		public Cost(string type, int value, int level = 0)
		{
			if(type == "Coins")
				this.type = CostType.CoinsOnly;
			else if(type == "Bucks")
				this.type = CostType.BucksOnly;
			else
			{
				this.type = CostType.None;
				UnityEngine.Debug.LogError("Wrong cost type in constructor");
				return;
			}
			this.value = value;
			this.level = level;
		}

		/// <summary>
		/// The resource goes in directly rather than through AddResource, so a count of 0 is still
		/// stored; value repeats the count.
		/// </summary>
		public Cost(PlayerProfile.ResourceType res, int value)
		{
			type = CostType.ResourcesOnly;
			resources.Add(res, value);
			this.value = value;
			level = 0;
		}

		[JsonIgnore] public Sprite    Icon
		{
			get
			{
				// Every type other than CoinsOnly, including None and resource costs, gets the
				// bucks sprite.
				return type == CostType.CoinsOnly ? SingletonResource<View.UI.GUICollections>.instance.GetSpriteCoins() :  SingletonResource<GUICollections>.instance.GetSpriteBucks();
			}
		}

		public bool isFree
		{
			get {
				switch (type)
				{
					case CostType.None:              return true;
					case CostType.CoinsOnly:
					case CostType.BucksOnly:         return value == 0;
					// A resource cost counts as free only when the map has no entries; an entry
					// with count 0 still makes it non-free.
					case CostType.ResourcesOnly:     return resources.Count == 0;
					case CostType.ResourcesAndCoins: return value == 0 && resources.Count == 0;
				}
				return false;
			}
		}

		public PlayerProfile.ResourceType resourceType { get { return GetResourceType(); } }

		public string valueString { get { return ValueString(); } }

		public void AddResource(PlayerProfile.ResourceType id, int count = 1)
		{
			// None and non-positive counts are ignored; repeated ids add up.
			if (id != PlayerProfile.ResourceType.None && count > 0)
			{
				if (resources.ContainsKey(id))
				resources[id] += count;
			else
				resources.Add(id, count);
			}
		}

		string ValueString()
		{
			// The all-# pattern prints nothing for zero, so zero is returned explicitly.
			if (value == 0)
				return "0";
			// Groups digits in threes with spaces, e.g. 1234567 gives "1 234 567"; Trim removes
			// spaces left by unused leading groups.
			return value.ToString("## ### ###").Trim();
		}

		public void Clear()
		{
			// Only the type is reset; since isFree treats None as free, a cleared cost reads as
			// free while value, level and resources keep their contents.
			type = CostType.None;
		}

		public static int RecourcePriceInFitbucks(PlayerProfile.ResourceType resourceType)
		{
			try
			{
				PlayerProfile.ResourceShopInfo info = DataTables.instance.resourceShop[resourceType];
				return info.bucks;
			}
			catch
			{
				// Any exception from the lookup, such as a missing resource, is logged and the
				// price falls back to 0.
				UnityEngine.Debug.LogError("Cost : no price for resource");
			}

			return 0;
		}

		public static int CoinsToFitBucks(int coins)
		{
			// Rounds up, so any fraction of a buck costs a whole one, e.g. 150 coins at a rate of
			// 0.01 gives 2.
			return Mathf.CeilToInt(coins * DataTables.instance.balanceData.Costs.coinsToBucksRate);
		}

		public int PlatinumCount()
		{
			int count;
			resources.TryGetValue(PlayerProfile.ResourceType.Platinum, out count);
			return count;
		}

		public int ResourceCount()
		{
			// Sums every resource count except Platinum and None.
			return resources.Where(r => {return r.Key != PlayerProfile.ResourceType.Platinum && r.Key != PlayerProfile.ResourceType.None;}).Select(r => {return r.Value;}).Sum();
		}

		PlayerProfile.ResourceType GetResourceType()
		{
			// Returns the first key in the map's enumeration order, or the enum's default value
			// when the map is empty.
			return resources.Select(r => { return r.Key; }).FirstOrDefault();
		}
	}
}
