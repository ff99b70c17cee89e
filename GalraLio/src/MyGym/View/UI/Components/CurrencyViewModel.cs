/*
 * Read-only snapshot of one currency's icon and amount text, taken at construction; later changes
 * to the currency are not reflected.
 */
using UnityEngine;
using UnityWeld.Binding;
using static GalraLio.MyGym.View.UI.Icons;

namespace GalraLio.MyGym.View.UI.Components
{
    [Binding]
    public class CurrencyViewModel
    {
        public CurrencyViewModel(Logic.Currencies.ICurrency currency)
        {
            Icon = Currencies.IconByType(currency.Type);
            Amount = currency.Amount.ToString();
        }

        [Binding]
        public Sprite Icon { get; }

        [Binding]
        public string Amount { get; }
    }
}
