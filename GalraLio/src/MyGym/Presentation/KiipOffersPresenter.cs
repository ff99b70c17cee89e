/*
 * Unity presenter linking KiipOffersLogic to a HUD button. Start subscribes to the logic's relayed
 * events and wires the button's click and its availability query, and OnDestroy undoes both. An
 * availability change tries to show the button, a click asks the logic to show the poptart, and an
 * offer video mutes sound until it is dismissed.
 */
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using UnityEngine;

namespace GalraLio.MyGym.Presentation
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Kiip Offers")]
    public class KiipOffersPresenter : BasePresenter<KiipOffersPresenter, KiipOffersLogic>
    {
        private KiipOffersHudButton hudButton;

        public bool IsMomentAvaialble { get { return logic.IsMomentAvaialble; } }

        protected override void Start()
        {
            base.Start();
            logic.onMomentAvailabilityChanged += OnMomentAvailabilityChanged;
            logic.onOffersVideoShow += OnOffersVideoShow;
            logic.onOffersVideoDismiss += OnOffersVideoDismiss;

            // Looked up once; OnMomentAvailabilityChanged uses hudButton directly and relies on
            // this lookup having run.
            hudButton = gui.hud.Get<KiipOffersHudButton>();
            hudButton.Clicked += OnKiipOffersHudButtonClick;
            // Gives the button a callback it can poll, which reads the logic's current
            // availability on each call.
            hudButton.isMomentAvailable = OnIsMomentAvailable;
        }

        protected override void OnDestroy()
        {
            logic.onMomentAvailabilityChanged -= OnMomentAvailabilityChanged;
            logic.onOffersVideoShow -= OnOffersVideoShow;
            logic.onOffersVideoDismiss -= OnOffersVideoDismiss;

            // hudButton is null if Start never ran; clearing the callback drops the button's
            // reference back to this presenter.
            if (hudButton != null)
            {
                hudButton.Clicked -= OnKiipOffersHudButtonClick;
                hudButton.isMomentAvailable = null;
            }

            base.OnDestroy();
        }

        private void OnOffersVideoShow()
        {
            Sound.instance?.Mute();
        }

        private void OnOffersVideoDismiss()
        {
            Sound.instance?.UnMute();
        }

        private void OnMomentAvailabilityChanged(bool state)
        {
            hudButton.TryShow(state);
        }

        private void OnKiipOffersHudButtonClick()
        {
            logic.ShowPoptart();
        }

        private bool OnIsMomentAvailable()
        {
            return IsMomentAvaialble;
        }
    }
}
