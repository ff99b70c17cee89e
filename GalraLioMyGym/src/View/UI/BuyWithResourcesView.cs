/*
 * A purchase window with a header, a cost list and a buy button, each reached through named
 * elements of its generic view. Callers fill it through write-only properties, and IsolateHeader
 * picks which header variant is shown.
 */
using System;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
	public class BuyWithResourcesView : UIBaseView
	{
		public CostViewSubList costView;

		public Transform btnBuyTransform
		{
			get { return genericView.GetTransform("btnBuy"); }
		}

		protected void Awake()
		{
			base.Awake();
			costView = genericView.GetComponent<CostViewSubList>("costViewSubList");
		}

		public override WindowType Type
		{
			get { return new BuyWithResources(); }
		}

		public string header
		{
			set { genericView.SetText("header", value.ToString()); }
		}

		public int priceTotal
		{
			set { genericView.SetText("btnBuyPriceText", value.ToString()); }
		}

		public bool extraPriceOn
		{
			set { SetExtraPrice(value); }
		}

		public string actionButtonPrefixText
		{
			set { genericView.SetText("actionButtonPrefix", value); }
		}

		/// <summary>
		/// The price text and its icon are shown or hidden together.
		/// </summary>
		private void SetExtraPrice(bool value)
		{
			genericView.SetActive("btnBuyPriceText", value);
			genericView.SetActive("btnBuyPriceIcon", value);
		}

		/// <summary>
		/// Shows only the header with the given alias and returns its subview.
		/// </summary>
		public UIGenericView IsolateHeader(string alias)
		{
			// All three known headers are hidden first. Then only the requested alias is turned
			// on, whether or not it is one of them, and its subview is returned.
			var headerAliases = new[] { "expandStorage", "expandGym", "expandSportsmenLimit" };
			foreach (var headerAlias in headerAliases)
			{
				genericView.SetActive(headerAlias, false);
			}

			genericView.SetActive(alias, true);
			return genericView.GetSubView(alias);
		}
	}
}
