/*
 * Shows the unlock offer for a room in one of two modes chosen by UpdateView. One mode is a
 * running timer whose remaining time can be skipped for bucks; the other is a resource cost shown
 * through the cost sub-list. UpdateView stores the room and a one-shot callback, which the unlock
 * button fires with that room. While a timer is set, Update refreshes the skip price every frame
 * and drops the timer once it reaches zero, after which the button shows the unlock label.
 * Animator helpers drive the button's animation when the window shows and after a press.
 */
using System;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests
{
    public class GymUnlockView : UIBaseView
    {
        /// <summary>
        /// Set by UpdateView and fired once per UpdateView call.
        /// </summary>
        private Action<RoomType> onUnlockPressed;
        public CostViewSubList costView { get; private set; }
        private ISkippable unlockTimer;
        private RoomType roomName;

        protected void Awake()
        {
            base.Awake();
            this.genericView.SetButtonCallback(
                "unlockButton", () =>
                {
                    // The callback is cleared before it runs, so further presses do nothing until
                    // UpdateView stores a new one.
                    if (onUnlockPressed != null)
                    {
                        var callback = onUnlockPressed;
                        onUnlockPressed = null;
                        callback(roomName);
                    }

                    // After a press the forced state is dropped and the showing trigger is played.
                    SetForceShowSkipAnimationState(false);
                    ActivateDelayedSkipShowing();
                });
            // Each time the window shows, the button is held in its forced-show state.
            OnShowHandler.AddListener(() => { SetForceShowSkipAnimationState(true); });

            costView = this.genericView.GetComponent<CostViewSubList>("costViewSubList");
        }

        /// <summary>
        /// Returns a new instance on every read.
        /// </summary>
        public override WindowType Type
        {
            get { return new WindowTypes.GymUnlock(); }
        }

        public void UpdateView(GymUnlockViewData viewData, Action<RoomType> onUnlockPressed)
        {
            this.onUnlockPressed = onUnlockPressed;
            roomName = viewData.RoomName;
            // Any value other than Timer or Resources throws.
            switch (viewData.ShowType)
            {
                case GymUnlockViewData.GymUnlockViewDataType.Timer:
                {
                    genericView.SetText("titleText", viewData.Title);
                    genericView.SetText("descriptionText", viewData.MessageText);

                    genericView.SetActive("priceText", true);
                    genericView.SetActive("buttonBucksIcon", true);
                    genericView.SetActive("unlockText", false);
                    genericView.SetActive("buttonCoinIcon", false);
                    genericView.SetActive("skipLabel", true);

                    costView.Mediator.SetView(viewData.Skippable);
                    unlockTimer = viewData.Skippable;
                    // Fills the price right away so the first frame is correct; Update then keeps
                    // it current.
                    UpdateTimerView();
                }
                    break;
                case GymUnlockViewData.GymUnlockViewDataType.Resources:
                {
                    // A null timer stops Update from polling in this mode.
                    unlockTimer = null;
                    genericView.SetText("titleText", viewData.Title);
                    genericView.SetText("descriptionText", viewData.MessageText);
                    genericView.SetText("priceText", viewData.PriceText);

                    genericView.SetActive("priceText", viewData.PriceTextActive);
                    genericView.SetActive("buttonBucksIcon", viewData.ButtonBucksIconActive);
                    genericView.SetActive("unlockText", viewData.UnlockTextActive);
                    genericView.SetActive("buttonCoinIcon", false);
                    genericView.SetActive("skipLabel", false);

                    costView.Mediator.SetView(viewData.UnlockCost, viewData.PlayerProfile);
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        void Update()
        {
            if (unlockTimer == null) return;

            UpdateTimerView();

            // Once the time runs out, the last UpdateTimerView call above has already shown the
            // unlock label, so polling stops.
            if (SecondsToFinish() > 0) return;

            unlockTimer = null;
        }

        private double SecondsToFinish()
        {
            // Clamped at zero, so an end time 30 s in the past gives 0 rather than -30.
            return Math.Max(0.0, (unlockTimer.EndTime - DateTime.UtcNow).TotalSeconds);
        }

        private void UpdateTimerView()
        {
            // A cost of zero swaps the price for the unlock label.
            // The skippable prices the skip itself (its skip settings and time left), in bucks.
            int skipCost = SecondsToFinish() > 0 ? unlockTimer.SkipCost.ToFitBucks().Amount : 0;

            // For example, a skip cost of 5 shows the skip label, bucks icon and "5"; a cost of 0
            // shows only unlockText, while priceText holds "0" but is hidden.
            genericView.SetActive("skipLabel", skipCost > 0);
            genericView.SetActive("buttonBucksIcon", skipCost > 0);
            genericView.SetActive("priceText", skipCost > 0);
            genericView.SetActive("unlockText", skipCost <= 0);
            genericView.SetText("priceText", skipCost.ToString());
        }

        public void ActivateDelayedSkipShowing()
        {
            Animator animator = this.genericView.GetComponent<Animator>("unlockButton");
            // Skips quietly when the Animator is not initialized, so no trigger is set on it.
            if (!animator.isInitialized) return;
            animator.SetTrigger("animateShowing");
        }

        public void SetForceShowSkipAnimationState(bool isShown)
        {
            Animator animator = this.genericView.GetComponent<Animator>("unlockButton");
            if (!animator.isInitialized) return;
            animator.SetBool("forceShow", isShown);
        }
    }
}
