/*
 * HUD button whose visibility rests on the isMomentAvailable predicate, which is assigned from
 * outside.
 */
using System;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class KiipOffersHudButton : HudButton
    {
        public Func<bool> isMomentAvailable;

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override bool CanBeEnabled
        {
            // While the predicate is unset, this is false and TryShow keeps the button hidden.
            get { return isMomentAvailable != null && isMomentAvailable(); }
        }

        private void OnMomentAvailabilityChanged(bool state)
        {
            // The state still passes through TryShow, so mode checks and the predicate can
            // override a true value.
            TryShow(state);
        }
    }
}
