/*
 * Window options that carry only a currency type, which the caller sets.
 */
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class BankWindowOptions : IWindowOptions
    {
        public CurrencyType Currency { get; set; }
    }
}
