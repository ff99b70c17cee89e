/*
 * Backs one interior card in the shop window through UnityWeld bindings, exposing the interior id
 * and owned flag set by the category. Clicking buy hides the window and dispatches the injected
 * interior purchase signal with the item data.
 */
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class InteriorShopItemViewModel : ShopItemViewModel
    {
        private Core.Strange.Signals.TryToBuyInteriorSignal _TryToBuyInteriorSignal;
        private int _InteriorId;
        private bool _IsOwned;
        private Logic.Shop.Items.InteriorShopItem _Data;

        /// <summary>
        /// OnBuyClicked dispatches through this, so it must be injected before the buy button is
        /// used.
        /// </summary>
        [Inject] public Core.Strange.Signals.TryToBuyInteriorSignal TryToBuyInteriorSignal
        {
            get { return _TryToBuyInteriorSignal; }
            set
            {
                if (Equals(_TryToBuyInteriorSignal, value))
                    return;
                _TryToBuyInteriorSignal = value;
                OnPropertyChanged("TryToBuyInteriorSignal");
            }
        }

        [Binding] public int InteriorId
        {
            get { return _InteriorId; }
            set
            {
                // Setters compare with the stored value and return early, so binding change events
                // fire only on a real change.
                if (_InteriorId == value)
                    return;
                _InteriorId = value;
                OnPropertyChanged("InteriorId");
            }
        }

        [Binding] public bool IsOwned
        {
            get { return _IsOwned; }
            set
            {
                if (_IsOwned == value)
                    return;
                _IsOwned = value;
                OnPropertyChanged("IsOwned");
            }
        }

        /// <summary>
        /// Not bound; it is what the buy click hands to the signal.
        /// </summary>
        public Logic.Shop.Items.InteriorShopItem Data
        {
            get { return _Data; }
            set
            {
                if (Equals(_Data, value))
                    return;
                _Data = value;
                OnPropertyChanged("Data");
            }
        }

        [Binding]
        public void OnBuyClicked()
        {
            HideWindow();
            TryToBuyInteriorSignal.Dispatch(Data);
            UnityEngine.Debug.Log("Interior buy clicked");
        }

    }
}
