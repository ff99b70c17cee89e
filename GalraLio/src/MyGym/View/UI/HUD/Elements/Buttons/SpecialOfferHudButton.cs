/*
 * HUD button for the single offer type set in the inspector; CanBeEnabled keeps it available only
 * while the provider lists at least one offer of that type. When the element is shown, it caches
 * the first available offer, and Update writes that offer's countdown into the timer text every
 * frame. State-change signals for the same type ask the HUD to refresh. A click opens the special
 * offers window limited to this type.
 */
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    [Binding]
    public class SpecialOfferHudButton : HudButton
    {
        #region Fields
        [SerializeField, EditorAssigned] protected Text timer;
        [SerializeField, EditorAssigned] protected OfferType type;
        /// <summary>
        /// Mirrors the last OnElementShown value and gates the per-frame timer update.
        /// </summary>
        private bool elementShown;
        /// <summary>
        /// Cached offer behind the countdown; null when no offer is available or when the first one
        /// is not a SpecialOffer.
        /// </summary>
        private SpecialOffer info;
        #endregion
        
        #region Injects
        [Inject]
        public IOffersProvider SpecialOffers { get; set; }
        [Inject]
        public SpecialOfferStateChanged SpecialOfferStateChanged { get; set; }
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject]
        public IDateTime DateTime { get; set; }
        #endregion

        #region Properties
        protected override bool CanBeEnabled => SpecialOffers.GetAvailableOffersByType(type).Any();
        #endregion

        #region Protected
        protected override void Start()
        {
            base.Start();
            SpecialOfferStateChanged.AddListener(OnOfferStateChanged);
        }

        protected override void OnElementShown(bool value)
        {
            base.OnElementShown(value);
            elementShown = value;
            if (value) UpdateOffer();
        }
        
        private void UpdateOffer()
        {
            // The `as` cast gives null for other SpecialOfferBase subtypes, which stops the timer
            // from updating.
            info = SpecialOffers.GetAvailableOffersByType(type).FirstOrDefault() as SpecialOffer;
        }

        private void OnOfferStateChanged(SpecialOfferBase specialOffer, SpecialOfferState specialOfferState)
        {
            if (specialOffer.Type == type)
            {
                // Changes to offers of other types are ignored; Hud?. skips the request when no
                // HUD is set.
                Hud?.RequestUpdateHUD();
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null-conditional avoids a throw if the object is destroyed before injection
            // filled the signal.
            SpecialOfferStateChanged?.RemoveListener(OnOfferStateChanged);
        }
        
        protected override void OnClick()
        {
            WindowWithOptionsRequest.Dispatch(new WindowTypes.SpecialOffers(), new SpecialOffersWindowOptions
            {
                Offers = new []{ type }
            });
        }

        [UsedImplicitly]
        protected void Update()
        {
            if (elementShown && info != null)
            {
                // Remaining time is expiry minus now: an offer expiring at 10:30, checked at
                // 10:00, passes a 30-minute span to ToShortTimeString.
                timer.text = PrintHelper.ToShortTimeString(info.Info.Limit.ExpirationTime - DateTime.Now);
            }
        }
        #endregion
    }
}
