using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Options for the BuyMissingResources popup.
    /// </summary>
    public class BuyMissingResourcesWindowOptions : IWindowOptions
    {
        public ItemPrice ItemPrice;
        /// <summary>
        /// Receives true after a paid purchase, false on cancel or when the player cannot afford
        /// it.
        /// </summary>
        public Action<bool> Callback;
        /// <summary> Should info window show all amount of item instead of amount of item that needed to buy </summary>
        public bool ShowHavingItems;
        /// <summary>
        /// Also makes GetMissingItems keep full amounts instead of differences.
        /// </summary>
        public bool UseFormatter;
    }
}
