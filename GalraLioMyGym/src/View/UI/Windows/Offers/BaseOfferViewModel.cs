using System;
using System.ComponentModel;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    /// <summary>
    /// Base of an offer's own view inside the special offers window (SpecialOffersViewModel picks
    /// the prefab whose ViewId matches the offer). A derived view model fills its bindings from the
    /// offer and the offer's first shop item. Buy starts the in-app purchase of that item; when the
    /// purchase ends, or on Close, the offer counts as viewed and the window goes on to the next one.
    /// </summary>
    [Binding]
    public abstract class BaseOfferViewModel : strange.extensions.mediation.impl.View, IOfferViewModel, INotifyPropertyChanged
    {
        [Inject] public TryToBuyInAppItem TryToBuyInAppItem { get; set; }

        [SerializeField] private string viewId;

        private OfferShopItem shopItem;

        public string ViewId => viewId;

        public event Action OfferViewed;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>An offer that is not a SpecialOffer leaves the bindings empty.</summary>
        public void Init(IOffer next, Action sendOffersWindowClosed)
        {
            var offer = next as SpecialOffer;
            if (offer == null)
                return;
            shopItem = offer.ShopItem;
            Init(offer, shopItem);
        }

        protected abstract void Init(SpecialOffer offer, OfferShopItem shopItem);

        [Binding]
        public void Buy()
        {
            // Without a known store product there is nothing to buy; the offer is passed over.
            if (shopItem == null)
            {
                Close();
                return;
            }
            TryToBuyInAppItem.Dispatch(shopItem, Close);
        }

        [Binding]
        public void Close()
        {
            OfferViewed?.Invoke();
        }

        /// <summary>False when the view is already gone.</summary>
        public bool TryDestroying()
        {
            if (!this)
                return false;
            Destroy(gameObject);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
