/*
 * Wheel-of-fortune window view that binds twelve wheel slots and the child SpinWheel in Awake. It
 * exposes write-only properties that forward to named children of the generic view. Setting mode
 * switches the watch-ad button, the timer text and closability together. Callers also drive the
 * view through callbacks: OnLiveUpdate runs every LateUpdate, and SpinEnded and SetUpArrays relay
 * to their callbacks when called. Each does nothing while its callback is unset.
 */
using System.Collections.Generic;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    [RequireComponent(typeof(UIGenericView))]
    public class WheelOfFortuneView : UIBaseView
    {
        [HideInInspector] public OnLiveUpdate_Delegate OnLiveUpdate_Callback;
        [HideInInspector] public System.Action         SetUpArray_Callback;
        [HideInInspector] public System.Action         OnSpinEnded_Callback;
        /// <summary>
        /// Filled in Awake with slots 1 to 12 in order, so index 0 is slot 1 and index 11 is slot
        /// 12.
        /// </summary>
        [HideInInspector] public List<WheelItem>       items = new List<WheelItem>();
        public enum Mode
        {
          NoAd, WatchAd, Spin, Timer
        }

        /// <summary>
        /// Wraps one slot's image and count text; both members only write through to those
        /// components, so values cannot be read back.
        /// </summary>
        public class WheelItem
        {
            private Image img;
            private Text txt;

            public WheelItem(Image img, Text txt)
            {
                this.img = img;
                this.txt = txt;
            }

            public Sprite sprite
            {
                set
                {
                    img.sprite = value;
                }
            }

            public int count
            {
                set
                {
                    txt.text = value.ToString();
                }
            }
        }

        #region PROPERTIES

        [HideInInspector]
        public SpinWheel wheel { get; private set; }

        [HideInInspector]
        public System.Action<int> actionItemSelected
        {
            set
            {
                // Looks up the SpinWheel again on every set instead of using the wheel cached in
                // Awake.
                GetComponentInChildren<SpinWheel>().actionItemSelected = value;
            }
        }

        [HideInInspector]
        public System.Action actionWatchAd
        {
            set
            {
                genericView.SetButtonCallback("btnWatchAd", value);
            }
        }

        [HideInInspector]
        public float sliderValue
        {
            set
            {
                genericView.SetSliderValue("slider", value);
            }
        }

        [HideInInspector]
        public string remainingSpins
        {
            set
            {
                genericView.SetText("remainingSpins", value);
            }
        }

        [HideInInspector]
        public string    txtTimer
        {
            set
            {
                genericView.SetText("txtTimer", value);
            }
        }

        [HideInInspector]
        public bool      txtTimerActive
        {
            set
            {
                genericView.SetActive("txtTimer",value);
            }
        }

        [HideInInspector]
        public string    txtDescription
        {
            set
            {
                genericView.SetText("txtDescription", value);
            }
        }

        [HideInInspector]
        public Mode mode
        {
            set
            {
                SetMode(value);
            }
        }

        private bool btnWatchAdEnable
        {
            set
            {
                // Fetches the button by name on every set and changes only whether it is
                // interactable; visibility is set separately.
                genericView.GetComponent<Button>("btnWatchAd").interactable = value;
            }
        }

        private bool btnWatchAdVisible
        {
            set
            {
                genericView.SetActive("btnWatchAd", value);
            }
        }

        private bool canClose
        {
            set
            {
                SetCanClose(value);
            }
        }

        public override WindowType Type { get { return new WindowTypes.WheelOfFortuneWindowType(); } }
        #endregion

        #region DEBUG_UI_METHODS

        void SetCanClose(bool value)
        {
            genericView.SetActive("btnClose", value);
            // Pairs the close button's visibility with PreventWindowClose(!value), so hiding the
            // button and blocking the window close always go together.
            PreventWindowClose(!value);
        }

        /// <summary>
        /// Each mode sets the watch-ad button, timer label and closability together. NoAd shows the
        /// ad button disabled, WatchAd shows it enabled, and Timer hides it and shows the timer.
        /// Spin hides both, sends enableSpin to the wheel's state machine and blocks closing.
        /// </summary>
        void SetMode(Mode newMode)
        {
            switch (newMode)
            {
                case Mode.NoAd:
                    btnWatchAdVisible = true;
                    btnWatchAdEnable = false;
                    txtTimerActive = false;
                    canClose = true;
                    break;

                case Mode.WatchAd:
                    btnWatchAdVisible = true;
                    btnWatchAdEnable = true;
                    txtTimerActive = false;
                    canClose = true;
                    break;

                // Spin leaves the ad button's interactable state unchanged. It also uses wheel, so
                // this mode must not be set before Awake has assigned it.
                case Mode.Spin:
                    btnWatchAdVisible = false;
                    txtTimerActive = false;
                    wheel.FSM.SendEvent("enableSpin");
                    canClose = false;
                    break;

                case Mode.Timer:
                    btnWatchAdVisible = false;
                    txtTimerActive = true;
                    canClose = true;
                    break;
            }
        }
        #endregion


        #region UTILS

        protected void Awake()
        {
            base.Awake();

            // Child names are numbered from 1, so the loop runs 1 to 12 inclusive; textItem1 and
            // spriteImage1 form the first slot.
            for (int i = 1; i <= 12; i++)
            {
                Text  text_  = genericView.GetComponent<Text>("textItem" + i);
                Image image_ = genericView.GetComponent<Image>("spriteImage" + i);
                WheelItem item = new WheelItem(image_, text_);

                items.Add(item);
            }
            wheel = GetComponentInChildren<SpinWheel>();
        }

        /// <summary>
        /// Invokes the live-update callback once per frame, after all Update calls.
        /// </summary>
        void LateUpdate()
        {
            if (OnLiveUpdate_Callback != null)
            {
                OnLiveUpdate_Callback();
            }
        }

        public bool CanSpin()
        {
            return false;
        }

        public void SpinEnded()
        {
            if (OnSpinEnded_Callback != null)
            {
                OnSpinEnded_Callback();
            }
        }

        public void SetUpArrays()
        {
            if (SetUpArray_Callback != null)
            {
                SetUpArray_Callback();
            }
        }
        #endregion
    }
 }
