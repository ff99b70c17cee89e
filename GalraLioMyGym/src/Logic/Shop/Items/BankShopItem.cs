/*
 * Represents a bank pack bought with real money that grants one or more currencies. Parse builds
 * it from a config and store product info, and lets an optional modifier provider change the
 * granted amounts while OldCurrencies keeps the config values. CreateFreeItem builds a free
 * single-currency pack. On purchase, OnItemBought sends the base analytics, one gain signal per
 * currency and one business event, and SaveRewards and Rollback work on the same currency list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class BankShopItem : InAppItem
	{
		[Inject] public IRewarder Rewarder { get; set; }

		[Inject] public IInAppModifierProvider ModifierProvider { private get; set; }

		public override ShopItemType Type { get { return ShopItemType.Bank; } }

		/// <summary>
		/// Takes the type of the first granted currency; First throws on an empty list.
		/// </summary>
		public CurrencyType Currency { get { return Value.First().Type; } }

		public override Sprite Icon { get; protected set; }

		public BankBadgeType Badge { get; protected set; }

		public int Percent { get; protected set; }

		public ProductInfo ProductInfo { get; protected set; }

		public override string Category { get { return "Bank"; } }

		public override Lock GetLock()
		{
			return new NoLock();
		}

		public override string InAppId { get { return inAppId; } }

		private string inAppId;

		/// <summary>
		/// Exposes the possibly modified list, so rewards, rollback and gain signals use modified
		/// amounts rather than OldCurrencies.
		/// </summary>
		public override List<ICurrency> Currencies {get => Value; }

		/// <summary>
		/// Null rather than empty, because bank packs grant no resources.
		/// </summary>
		public override Dictionary<StorableType, int> Resources => null;

		public List<ICurrency> OldCurrencies { get; private set; }

		protected override string PurchaseSource { get{ return Category; } }

		private List<ICurrency> Value { get; set; }

		public override List<string> SaveRewards()
		{
			List<string> rewards = new List<string>();
			// Saves one delayed currency reward per granted currency, and the returned strings
			// follow the order of Currencies.
			foreach(var currency in Currencies)
			{
				rewards.Add(Rewarder.SaveDelayReward(new CurrencyReward(currency)));
			}

			return rewards;
		}

		public override void Rollback()
		{
			// Spends each granted currency back out of the wallet.
			foreach (ICurrency currency in Value)
			{
				Wallet.Spend(currency);
			}
		}
		
		public override void OnItemBought(Product product)
		{
			base.OnItemBought(product);

			string currencyType = string.Empty;
			
			// currencyType ends as the type of the last currency. It stays empty only when Value
			// is empty, and that also skips the business event.
			foreach(var currency in Value)
			{
				currencyType = currency.Type.ToString();
				UserGainedSomething.Dispatch(currencyType, currency.Amount, new SpendingInfo("InAppPurchase", product.definition.id), true);
			}

			if (currencyType != string.Empty)
			{
				Analytics.BusinessEvent(product.metadata.isoCurrencyCode,
					product.metadata.localizedPrice,
					new SpendingInfo(currencyType, InAppId),
					"Shop",
					product.receipt,
					product.transactionID);
			}
		}

		/// <summary>
		/// Badge is matched to the enum by name ignoring case, and Enum.Parse throws on an unknown
		/// name. Price stays null when there is no PriceConfig, which makes HasSoftPrice false.
		/// </summary>
		public static BankShopItem Parse(BankItemConfig config, IIapStore store, IInAppModifierProvider modifierProvider = null)
		{
			var bankItem = new BankShopItem
			{
				Name = Loc.Get(config.Name),
				Id = config.Id,
				Price = config.PriceConfig == null ? null : new ItemPrice(config.PriceConfig),
				Icon = SingletonResource<GUICollections>.instance.shopBankTextures.array[config.Id],
				Badge = (BankBadgeType)Enum.Parse(typeof(BankBadgeType), config.Badge, true),
				Percent = config.Percent,
				inAppId = config.IapProductId,
				ProductInfo = GetProductInfo(store, config.IapProductId)
			};

			// Without a provider, Value and OldCurrencies are the same config list.
			bankItem.Value = modifierProvider == null ? config.Values : modifierProvider.GetModifierCurrency(bankItem, config.Values);
			bankItem.OldCurrencies = config.Values;

			return bankItem;
		}

		public static BankShopItem CreateFreeItem(CurrencyType type, int amount)
		{
			var freeItem = new BankShopItem
			{
				Name = Loc.Get("FreeBankItem"),
				Id = 0,
				Value = new List<ICurrency>{ amount.Of(type) },
				Icon = SingletonResource<GUICollections>.instance.shopBankTextures.array[type == CurrencyType.Coins ? 3 : 9], //first FitBucks texture index is 9
				Badge = BankBadgeType.None,
				Percent = 0,
				IsFree = true,
				inAppId = "freeitem"
			};
			// OldCurrencies shares the Value list, so a free item shows no difference between old
			// and current amounts.
			freeItem.OldCurrencies = freeItem.Value;
			return freeItem;
		}

		private static ProductInfo GetProductInfo(IIapStore store, string iapId)
		{
			// A failed lookup is only logged, and the item keeps whatever ProductInfo the store
			// wrote to the out parameter.
			if(!store.GetProductInfo(iapId, out ProductInfo result))
			{
				Debug.LogError("Can't get product info " + iapId);
			}
			return result;
		}

		public bool IsCoinsPack { get; set; } = true;
	}
}
