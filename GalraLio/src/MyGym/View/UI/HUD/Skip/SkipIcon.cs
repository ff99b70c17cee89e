using System;
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Skip
{
    /// <summary>
    /// Attach this script to a panel hud element in order to have 
    /// a skip timer with a progress bar. It calls a custom delegate 
    /// when the timer runs out.
    /// 
    /// Any game object this script is attached to must have the following structure:
    /// - Any GameObject
    ///   - One child named "SkipBtn" with the Button attached.
    ///   - A child text named "SkipCostTxt"
    ///   - A child text for the "free" text named "SkipTxt"
    ///   - A child named "Duration" with a Slider attached.
    ///   - A child named "FitBucksIcon" with an Image attached.
    ///   - A child text named "ActivityName" for the caption
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Skip Icon")]
    [DisallowMultipleComponent]
    public class SkipIcon : TimerIcon
    {
        /// <summary>
        /// Hides the base Awake; calling base.Awake() keeps the timer set-up from TimerIcon.
        /// </summary>
        void Awake()
        {
            base.Awake();
            // Get the controls
            if (button == null)
            {
                // Keeps a button already assigned and looks up "SkipBtn" only when none is set.
                button = gameObject.GetComponentInChild<Button>("SkipBtn");
            }
            // Get the FitBucks icon

            fitBucksIcon_ = gameObject.GetComponentInChild<Image>("FitBucksIcon");

            // And the slider
            durationBar_ = gameObject.GetComponentInChild<Slider>("Duration");

            activityName_ = gameObject.GetComponentInChild<Text>("ActivityName");
        }

        public string caption { set { activityName_.text = value; } }

        /// <summary>
        /// Stores the callbacks and total time before the base SetData, which may start updates
        /// that use them.
        /// </summary>
        public void SetData(TimeSpan totalTime, DateTime endTime, Func<int, int> getSkipCostCallback, Action onClick, bool persistentClickHandler, Action onTimeout = null, Func<bool> onEnableButtonCheckCallback = null)
        {
            this.getSkipCostCallback = getSkipCostCallback;
            this.onEnableButtonCheckCallback = onEnableButtonCheckCallback;
            totalTime_ = totalTime;
            SetData(endTime, onClick, persistentClickHandler, onTimeout);
        }

        /// <summary>
        /// Finds the text lazily on first set; if it isn't there the value is silently dropped and
        /// the lookup retried next time.
        /// </summary>
        private string costValue
        {
            set
            {
                if (costText_ == null)
                {
                    // Get the text controls
                    costText_ = gameObject.GetComponentInSelfOrChild<Text>("SkipCostTxt");
                    if (costText_ == null) return;
                }
                costText_.text = value;
                // Null or empty text hides the control rather than showing an empty label.
                costText_.gameObject.SetActive(value != null && value != string.Empty);
            }
        }
        private string buttonText
        {
            set
            {
                if (buttonText_ == null)
                {
                    buttonText_ = gameObject.GetComponentInSelfOrChild<Text>("SkipTxt");
                    if (buttonText_ == null) return;
                }
                buttonText_.text = value;
                buttonText_.gameObject.SetActive(value != null && value != string.Empty);
            }
        }

        protected override void PerformUpdate()
        {
            // TimeSpan.MaxValue marks an endless timer, which keeps running and shows "∞".
            if (timeLeft == TimeSpan.MaxValue || timeLeftNoFractions > 0)
            {
                // Time is still going on. Is there a cost for skip?
                if (getSkipCostCallback != null)
                {
                    // The callback receives the whole seconds left and returns the skip price; a
                    // negative price hides the button.
                    int skipCost = getSkipCostCallback(timeLeftNoFractions);
                    // A cost of zero, or an endless timer, shows the free label with no price or
                    // icon.
                    if (skipCost > 0 && timeLeft != TimeSpan.MaxValue)
                    {
                        buttonText = Loc.Get("idSkip");
                        costValue = skipCost.ToString();
                        fitBucksIcon_.gameObject.SetActive(true);
                    }
                    else
                    {
                        buttonText = Loc.Get("idFree");
                        costValue = string.Empty;
                        fitBucksIcon_.gameObject.SetActive(false);
                    }

                    if (button != null)
                    {
                        if (onEnableButtonCheckCallback != null)
                            button.interactable = onEnableButtonCheckCallback();

                        // The button is visible for a cost of zero or more, so a free skip still
                        // shows it.
                        button.gameObject.SetActive(skipCost >= 0);
                    }
                }

                timeValue = timeLeft == TimeSpan.MaxValue
                    ? "∞"
                    : PrintHelper.GetTimeString(TimeSpan.FromSeconds(timeLeftNoFractions));

            }
            else
            {
                // When time runs out, the texts are cleared and updates stopped before the timeout
                // callback, so it runs once.
                costValue = string.Empty;
                timeValue = string.Empty;
                enabled = false;
                OnTimeout();
            }
            UpdateProgressBar();
        }
        private void UpdateProgressBar()
        {
            // Endless or unknown totals, zero totals and time left above the total all give an
            // empty bar, which also avoids dividing by zero.
            if (timeLeft == TimeSpan.MaxValue || totalTime_ == TimeSpan.MaxValue ||
                totalTime_.TotalSeconds <= 0 || timeLeft > totalTime_)
                durationBar_.value = 0;
            else
                durationBar_.value = (float)(1.0 - timeLeft.TotalSeconds / totalTime_.TotalSeconds);
        }
        public override void Reset()
        {
            base.Reset();
            // Only the skip cost callback is cleared; the enable check callback is kept until the
            // next SetData.
            getSkipCostCallback = null;
        }

        #region Private variables
        private Func<int, int> getSkipCostCallback;
        private Func<bool> onEnableButtonCheckCallback;
        private Text costText_;
        private Text buttonText_;
        private Image fitBucksIcon_;
        private Slider durationBar_;
        private Text activityName_;
        private TimeSpan totalTime_;
        #endregion
    }
}
