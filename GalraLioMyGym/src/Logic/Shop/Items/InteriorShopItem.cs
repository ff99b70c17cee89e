/*
 * Sells floors and walls. Ownership and the new flag come from ShoppingProvider, buying adds the
 * item to it, and the sprite is loaded through the resources provider and cached on the instance.
 * An owned item is no longer available to buy, and the only lock is the price's level.
 */
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using System;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public abstract class InteriorShopItem : ShopItem
	{
		[Inject] public ShoppingProvider ShoppingProvider { get; set; }

		public override bool AvailableToBuy { get { return !AlreadyBought; } }

		/// <summary>
		/// An item counts as new when the provider's new list holds an entry with this item's Type
		/// and Id.
		/// </summary>
		public bool IsNew { get { return ShoppingProvider.GetNew().Any(type => type.category == Type && type.id == Id); } }

		public abstract bool AlreadyBought { get; }

		public virtual bool ShowWallPreview => false;

		private Sprite sprite;

		public async Task<Sprite> GetSprite()
		{
			// The first completed load is reused. A null result isn't cached, so the next call
			// loads again, and calls made before a load finishes each start their own load.
			if(sprite != null)
			{
				return sprite;
			}

			sprite = await LoadSprite();
			return sprite;
		}

		protected abstract Task<Sprite> LoadSprite();

		public override Lock GetLock()
		{
			return Price.Level > PlayerProfile.level ?
					new LevelLock(Price.Level) :
					new NoLock();
		}

		/// <summary>
		/// Gathers what a view needs into one object; Lock is computed at call time.
		/// </summary>
		public InteriorShopItemViewModel PrepareViewModel()
		{
			return new InteriorShopItemViewModel
			{
				Data = this,
				Price = Price,
				Lock = GetLock(),
				IsOwned = AlreadyBought,
				ShowWallPreview = ShowWallPreview
			};
		}

		public static T Prepare<T>(Data.InteriorShopConfig row) where T : InteriorShopItem, new()
		{
			return new T
			{
				Id = row.Id,
				Price = new ItemPrice(row.PriceConfig)
			};
		}

		public static T Restore<T>(int id) where T : InteriorShopItem, new()
		{
			// Restored items get ItemPrice.Default, one coin at level 0, in place of a configured
			// price.
			return new T { Id = id, Price = ItemPrice.Default };
		}
	}

	public class FloorShopItem : InteriorShopItem
	{
		[Inject] public MyGym.Core.Content.IResourcesProvider ResourcesProvider { get; set; }

		public override ShopItemType Type { get { return ShopItemType.Floor; } }

		public override string Name { get { return $"Floor#{Id}"; } }

		public override string Category { get { return "Floors"; } }

		public override bool AlreadyBought
		{
			get { return ShoppingProvider.IsOwned(this); }
		}

		protected override Task<Sprite> LoadSprite()
		{
			return ResourcesProvider.GetFloorSpriteAsync(Id);
		}

		public override void OnItemBought()
		{
			// Records ownership, so afterwards AlreadyBought becomes true and AvailableToBuy
			// false.
			ShoppingProvider.AddFloor(this);
		}
	}

	public class WallShopItem : InteriorShopItem
	{
		[Inject] public MyGym.Core.Content.IResourcesProvider ResourcesProvider { get; set; }

		public override ShopItemType Type { get { return ShopItemType.Floor; } }

		public override string Name { get { return $"Wall#{Id}"; } }

		public override string Category { get { return "Walls"; } }

		public override bool ShowWallPreview => true;

		public override bool AlreadyBought
		{
			get { return ShoppingProvider.IsOwned(this); }
		}

		protected override Task<Sprite> LoadSprite()
		{
			return ResourcesProvider.GetWallSpriteAsync(Id);
		}

		public override void OnItemBought()
		{
			ShoppingProvider.AddWall(this);
		}
	}
}
