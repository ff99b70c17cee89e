/*
 * HUD button for the promo purchase, offered while the ultimate shop reports the promo enabled and
 * already shown. Once the button has been shown, Update writes the remaining promo time in minutes
 * and seconds each frame. The button background turns white on show once the trainers unlock
 * tutorial is finished.
 */
using JetBrains.Annotations;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.Logic.Shop.Facade;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class PromoHudButton : HudButton
    {
        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public LogicUltimateShop UltimateShop { get; set; }

        protected override bool CanBeEnabled
        {
            get { return UltimateShop.IsPromoPurchaseEnable && UltimateShop.PromoPurchaseWasShow; }
        }

        /// <summary>
        /// This is set with |=, so it stays true after the first show even if the button is later
        /// hidden.
        /// </summary>
        private bool elementShown = false;

        protected override void OnElementShown(bool value)
        {
            elementShown |= value;
            // Color is only set toward white here; nothing in this class sets it back.
            if (value && LogicQuests.tutorial.IsTutorialFinished<TutorSequenceTrainersUnlock>()) buttonBack.color = Color.white;
        }

        [EditorAssigned, SerializeField]
        protected Text timer;

        [EditorAssigned, SerializeField]
        protected Image buttonBack;

        [UsedImplicitly]
        protected void Update()
        {
            if (elementShown && UltimateShop.IsPromoPurchaseEnable && UltimateShop.PromoPurchaseWasShow)
            {
                timer.text = PrintHelper.GetMinSecTimeString(UltimateShop.GetTimerForPromoPurchase().timeSpan);

                // The enable flag is read again after the timer, and the HUD is refreshed if the
                // promo has just turned off.
                if (!UltimateShop.IsPromoPurchaseEnable)
                    Hud.UpdateHUD();
            }
        }
    }
}
