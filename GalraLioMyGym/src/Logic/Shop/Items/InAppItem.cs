/*
 * Base for shop items bought through in-app purchases. Subclasses supply the product id, icon,
 * granted currencies and resources, reward saving and rollback. OnItemBought here sends one
 * analytics game event with the player's level, coin and FitBucks balances, purchase source, and
 * the size of the processor's purchase history at the moment of the call.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public abstract class InAppItem : ShopItem
	{
		[Inject] public IAnalytics Analytics { protected get; set; }

		[Inject] public UserGainedSomething UserGainedSomething { protected get; set; }

		[Inject] public IWallet Wallet { protected get; set; }

		[Inject] public InAppPurchasesProcessor PurchasesProcessor { private get; set; }

		/// <summary>
		/// Overrides must call this base for the game event to still be sent.
		/// </summary>
		public virtual void OnItemBought(Product product)
		{
			Analytics.GameEvent("In-app Purchase", new GameEventParam("Purchase Id", InAppId),
				new GameEventParam("Level", PlayerProfile.level),
				new GameEventParam("Coins Balance", Wallet.GetAmountOf(CurrencyType.Coins)),
				new GameEventParam("FitBucks Balance", Wallet.GetAmountOf(CurrencyType.FitBucks)),
				new GameEventParam("Purchase source", PurchaseSource),
				new GameEventParam("Purchase number", PurchasesProcessor.persistentData.PurchaseHistory.Count));
		}

		public abstract string InAppId { get; }

		public abstract Sprite Icon { get; protected set; }

		public bool IsFree { get; set; }

		public bool HasSoftPrice
		{
			// A soft price exists only when Price was set; bank items parsed without a price
			// config leave it null.
			get { return Price != null; }
		}

		public abstract List<string> SaveRewards();

		public abstract void Rollback();

		public abstract List<ICurrency> Currencies { get; }

		public abstract Dictionary<StorableType, int> Resources { get; }

		protected abstract string PurchaseSource { get; }
	}
}
