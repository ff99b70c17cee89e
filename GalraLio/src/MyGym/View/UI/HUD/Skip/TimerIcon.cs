/*
 * Shows a countdown to a UTC end time on a button icon and redraws it every frame while the
 * component is enabled. SetData stores the end time and the timeout callback, rewires the click,
 * enables the component and draws once straight away. Update then calls PerformUpdate until the
 * rounded seconds left reach zero; at that point the text hides, the component disables itself and
 * the timeout fires once. Reset clears the callback, stops updates and drops the click listeners.
 * The nested Holder spawns and configures an instance from a prefab.
 */
using UnityEngine;
using System;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Skip
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Timer Icon")]
    public class TimerIcon : MonoBehaviour
    {
        [Serializable]
        public class Holder: OverheadIconInstanceHolder<TimerIcon>
        {
            public Holder()
            {
            }

            public Holder(TimerIcon prefab, MonoBehaviour owner = null, bool persistent = false)
                : base(prefab, owner, persistent)
            {
            }
        }

        protected DateTime endTime_;

        private Action onTimeout;

        protected Button button;

        protected Text timeText_;

        protected void Awake()
        {
            button = GetComponent<Button>();
        }
        #region Overrides of MonoBehaviour

        protected void Update() { PerformUpdate(); }

        #endregion

        public void SetData(DateTime endTime, Action onClick, bool persistentClickHandler,
            Action onTimeout = null)
        {
            endTime_ = endTime;

            this.onTimeout = onTimeout;

            enabled = true;

            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                // The handler removes all listeners on its first click unless
                // persistentClickHandler is true, so a one-shot handler cannot run twice.
                button.onClick.AddListener(() =>
                {
                    if (!persistentClickHandler)
                        button.onClick.RemoveAllListeners();
                    if (onClick != null)
                        onClick();
                });
            }

            PerformUpdate();
        }


        /// <summary>
        /// An end time of DateTime.MaxValue in UTC means the timer has no end, and it maps to
        /// TimeSpan.MaxValue.
        /// </summary>
        protected TimeSpan timeLeft
        {
            get
            {
                return endTime_ == DateTime.MaxValue.ToUniversalTime()
                    ? TimeSpan.MaxValue
                    : endTime_ - DateTime.UtcNow;
            }
        }

        protected int timeLeftNoFractions
        {
            // The value is rounded to whole seconds, so 0.4 s left gives 0 and ends the timer,
            // while 0.6 s still shows one second.
            get { return Mathf.RoundToInt((float)timeLeft.TotalSeconds); }
        }
        protected string timeValue
        {
            set
            {
                // The Text child named "DurationTxt" is looked up lazily. If there is none, the
                // value is dropped without error. A null or empty value hides the text object.
                if (timeText_ == null)
                {
                    timeText_ = gameObject.GetComponentInSelfOrChild<Text>("DurationTxt");
                    if (timeText_ == null)
                        return;
                }

                timeText_.text = value;
                timeText_.gameObject.SetActive(value != null && value != string.Empty);
            }
        }

        /// <summary>
        /// Setting enabled to false before OnTimeout stops Update from reaching this branch again,
        /// so the timeout runs once for each SetData.
        /// </summary>
        protected virtual void PerformUpdate()
        {
            if (endTime_ == DateTime.MaxValue.ToUniversalTime())
            {
                timeValue = "∞";
            }
            else if (timeLeftNoFractions > 0)
            {
                timeValue = PrintHelper.GetTimeString(TimeSpan.FromSeconds(timeLeftNoFractions));
            }
            else
            {
                timeValue = string.Empty;
                enabled = false;
                OnTimeout();
            }
        }
        protected void OnTimeout()
        {
            if (onTimeout != null)
            {
                // The callback is cleared before it is invoked, so it cannot fire twice, and a
                // callback that calls SetData with a new handler keeps that handler.
                var tmpOnTimeout = onTimeout;
                onTimeout = null;
                tmpOnTimeout();
            }
        }

        /// <summary>
        /// Does not touch the end time or the text. A later SetData re-enables the component and
        /// draws again.
        /// </summary>
        public virtual void Reset()
        {
            onTimeout = null;

            enabled = false;

            if (button != null)
                button.onClick.RemoveAllListeners();
        }
    }
}
