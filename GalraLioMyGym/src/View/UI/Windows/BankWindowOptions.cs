/*
 * Carries the bank window's opening choices: which currency to show, a free amount to offer, and
 * whether to skip the network check.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class BankWindowOptions : IWindowOptions
    {
        public CurrencyType Currency { get; set; }
        public int FreeAmount { get; set; }
        public bool DoNotCheckInternet { get; set; }
    }
}
