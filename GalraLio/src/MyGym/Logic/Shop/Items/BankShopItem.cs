/*
 * Builds bank shop entries from CSV data rows: regular coin or buck packs through Parse, and promo
 * purchases through ParsePromoPurchase. Both read the name, badge and percent from the row. Both
 * attach BankItemData, which pairs in-app product info from the IAP manager with the coin and buck
 * amounts of a bankShop row. GetLock returns NoLock, so bank items are never locked.
 */
using UnityEngine;
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.Locks;
using GalraLio.MyGym.Core.Logger;
using GalraLio.MyGym.Core.Collections;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Logic.Session;
using SessionProfilesExtension = GalraLio.MyGym.Logic.Session.SessionProfilesExtension;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public class BankShopItem : ShopItem
    {
        #region Lifecycle

        public BankShopItem() : base()
        {
        }
        #endregion


        #region Properties

        public override ShopItemType Type => ShopItemType.Bank;
        public bool IsCoinsPack { get; set; } = true;

        public CurrencyType Currency { get; protected set; }
        public Sprite Icon { get; protected set; }
        public BankBadgeType Badge { get; protected set; }
        public int Percent { get; protected set; }

        public BankItemData BankData { get; protected set; }

        public override string Category
        {
            get { return "Bank"; }
        }
        #endregion


        #region Public Methods

        public override Lock GetLock()
        {
            return new NoLock();
        }

		public static BankShopItem Parse (DataRow tableItem, int index, bool isCoins)
		{
			// The price column depends on the pack kind: "coins" for coin packs and "bucks"
			// otherwise, read with a default of -1.
			string currency = isCoins ? "coins" : "bucks";  //File CSV ShopBank.csv
            BankShopItem item = new BankShopItem();
            item.Name = Loc.Get(tableItem.GetString("name", string.Empty));
            item.Id = index;
            item.Currency = (CurrencyType)(isCoins ? 0 : 1); //0 - coins, 1 - bucks
            item.Cost = new Cost(Cost.CostType.CoinsOnly, tableItem.GetInt(currency, -1), 0);
            // index selects the icon, so it must lie within shopBankTextures.array.
            item.Icon = SingletonResource<View.UI.GUICollections>.instance.shopBankTextures.array[index];
            // Parsing is case-insensitive; an empty or unknown badgeType makes Enum.Parse throw
            // ArgumentException.
            item.Badge = (BankBadgeType)Enum.Parse(typeof(BankBadgeType), tableItem.GetString("badgeType", string.Empty), true);
            item.Percent = tableItem.GetInt("percent", 0);
            item.BankData = GetBankData(tableItem.id, tableItem.GetString("iap_id", string.Empty));
            return item;
        }

		public static BankShopItem ParsePromoPurchase (DataRow tableItem, int index)
		{
			BankShopItem item = new BankShopItem();
			item.Name = Loc.Get(tableItem.GetString("name", string.Empty));
			item.Id = index;
			// Promo items leave Currency and Icon unset and use a CostType.None cost.
			item.IsCoinsPack = false;
			item.Cost = new Cost(Cost.CostType.None, -1, -1);
			item.Badge = (BankBadgeType)Enum.Parse(typeof(BankBadgeType), tableItem.GetString("badgeType", string.Empty), true);
			item.Percent = tableItem.GetInt("percent", 0);
			item.BankData = GetBankData(tableItem.id, tableItem.GetString("iap_id", string.Empty));
			return item;
		}

		private static BankItemData GetBankData(int idx, string id) {
			// idx selects the bankShop row, and product info is looked up by that row's iap_id,
			// while iapProductId stores the id passed in by the caller.
			DataRow row = DataTables.instance.bankShop[idx];
			string info_id = row.GetString("iap_id", string.Empty);
			ProductInfo productInfo;
			// A failed lookup is only logged; the item is still built with whatever productInfo
			// the call left.
			if (!PersistentCore.instance.iapManager.GetProductInfo(info_id,out productInfo)) {
				UnityEngine.Debug.LogError("Can't get product info");
			}
			return new BankItemData() { 
				productInfo = productInfo, 
				iapProductId = id, 
				coins = row.GetInt("coins", -1),
				bucks = row.GetInt("bucks", -1)
            };
		}
		#endregion
	}


}
