/*
 * Sell-slot entry in the sportsmen agency. Its genericView holds "empty", "locked" and "sell" sub
 * views, and SetState isolates one of them. The sell, claim and unlock buttons report this item's
 * idx through matching callbacks, logging an error when a callback is unset. Assigning a timer
 * shows the timer image; Update watches that timer and, once it hits zero, clears it and calls
 * TimeOut_Callback.
 */
using System;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenAgencyViewItemSell : UIBaseViewListItem
    {
        public System.Action<int> Sell_Callback;

        public System.Action<int> Claim_Callback;

        public System.Action<int> TimeOut_Callback;

        public System.Action<int> Unlock_Callback;

        public SportsmanType sportType
        {
            get { return _sportType; }
            set
            {
                // The icon is drawn before the type is stored.
                SetIcon(value);
                _sportType = value;
            }
        }

        public SportAgencySellSlot.State state
        {
            set { SetState(value); }
        }

        public bool btnSellOn
        {
            set { sellView.SetActive("btnSell", value); }
        }

        public bool btnClaimOn
        {
            set
            {
                sellView.SetActive("btnClaim", value);
                // The claim button and the "isSold" mark are always switched together.
                isSold = value;
            }
        }

        public int price
        {
            // A price of 150 is shown as "+150".
            set { sellView.SetText("price", "+" + value); }
        }

        public Cost unlockCost
        {
            set { SetUnlockCost(value); }
        }

        public TimerFloat timer
        {
            get { return _timer; }
            set
            {
                _timer = value;
                // Assigning null hides the timer image as well as stopping the checks in Update.
                timerOn = (_timer != null);
            }
        }

        private bool timerOn
        {
            set { sellView.SetActive("imgTimer", value); }
        }

        private bool isSold
        {
            set { sellView.SetActive("isSold", value); }
        }

        private SportsmanType _sportType;

        private TimerFloat _timer;

        private UIGenericView sellView;
        private UIGenericView lockView;

        void Awake()
        {
            // The sub views are fetched only here, so every setter that writes to sellView or
            // lockView needs Awake to have run first.
            lockView = genericView.GetSubView("locked");
            sellView = genericView.GetSubView("sell");
            // The slot starts with only the locked sub view visible.
            genericView.IsolateSubView("locked");
            sellView.SetButtonCallback("btnSell", OnSellClick);
            sellView.SetButtonCallback("btnClaim", OnClaimClick);
            lockView.SetButtonCallback("btnUnlock", OnUnlockClick);
        }

        private void SetUnlockCost(Cost cost)
        {
            lockView.SetText("price", cost.value.ToString());
        }

        private void OnSellClick()
        {
            if (Sell_Callback != null)
            {
                Sell_Callback(idx);
            }
            else
            {
                Debug.LogError("Sell_Callback is null");
            }
        }

        private void OnClaimClick()
        {
            if (Claim_Callback != null)
            {
                Claim_Callback(idx);
            }
            else
            {
                Debug.LogError("Claim_Callback is null");
            }
        }

        private void OnUnlockClick()
        {
            if (Unlock_Callback != null)
            {
                Unlock_Callback(idx);
            }
            else
            {
                Debug.LogError("Unlock_Callback is null");
            }
        }

        private void SetState(SportAgencySellSlot.State state)
        {
            // A state with no case here leaves whichever sub view is currently isolated.
            switch (state)
            {
                case SportAgencySellSlot.State.Empty:
                    genericView.IsolateSubView("empty");
                    break;
                case SportAgencySellSlot.State.Locked:
                    genericView.IsolateSubView("locked");
                    break;
                case SportAgencySellSlot.State.Sell:
                    genericView.IsolateSubView("sell");
                    break;
            }
        }

        private void SetIcon(SportsmanType value)
        {
            var icon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
            sellView.SetSprite("icon", icon);
        }

        private void Update()
        {
            if (timer != null)
            {
                // Only an exact zero triggers the timeout.
                if (timer.secondsToFinish == 0)
                {
                    // Clearing the timer first hides its image and makes the callback fire once; a
                    // callback that assigns a new timer keeps it.
                    timer = null;
                    if (TimeOut_Callback != null)
                    {
                        TimeOut_Callback(idx);
                    }
                    else
                    {
                        Debug.LogError("TimeOut_Callback is NULL");
                    }
                }
            }
        }
    }
}
