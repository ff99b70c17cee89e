/*
 * Captures one currency as an icon looked up by its type and its amount as text, both fixed at
 * construction, so a changed amount needs a new instance.
 */
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Components
{
	[Binding]
	public class CurrencyViewModel
	{
		[Binding]
		public Sprite Icon { get; }

		[Binding]
		public string Amount { get; }

		public CurrencyViewModel(ICurrency currency)
		{
			Icon = Icons.Currencies.IconByType(currency.Type);
			Amount = currency.Amount.ToString();
		}
	}
}
