/*
 * Timer icon for an ISkippable activity, showing remaining time, a progress bar, a skip cost or
 * advert marker, and a skip button. Awake caches child widgets by name, and SetData binds the
 * skippable and wires the button to TrySkipAsync. PerformUpdate refreshes every widget from the
 * skippable's current state, and Cleanup releases the skippable and the button handlers.
 * PerformUpdate reads skippable without a null check, so SetData must come first.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Skip
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Skip Icon")]
    public class SkipIcon : TimerIcon
    {
        private Func<bool> onEnableButtonCheckCallback;
        private Text costText;
        private Text buttonText;
        private Image fitBucksIcon;
        private Image advertisementIcon;
        private Slider durationBar;
        private Text activityName;
        private Button skipButton;
        private ISkippable skippable;
        [UsedImplicitly]
        private void Awake()
        {
            base.Awake();

            // The button may sit on this GameObject itself; otherwise a child named SkipBtn is
            // used. Every other widget is found by its child name.
            skipButton = GetComponent<Button>();
            if (skipButton == null) skipButton = gameObject.GetComponentInChild<Button>("SkipBtn");
            fitBucksIcon = gameObject.GetComponentInChild<Image>("FitBucksIcon");
            advertisementIcon = gameObject.GetComponentInChild<Image>("AdvertisementIcon");
            durationBar = gameObject.GetComponentInChild<Slider>("Duration");
            activityName = gameObject.GetComponentInChild<Text>("ActivityName");
        }

        public string Caption {
            set {
                activityName.text = value;
            }
        }

        /// <summary>
        /// The skippable and the enable callback are stored before the base SetData overload runs,
        /// so later updates find them set.
        /// </summary>
        public void SetData(ISkippable skippable, Action<SkipResult> onClick, Action onTimeout = null, Func<bool> onEnableButtonCheckCallback = null)
        {
            this.skippable = skippable;
            this.onEnableButtonCheckCallback = onEnableButtonCheckCallback;
            SetData(skippable, onTimeout);

            if (skipButton != null)
            {
                // Clearing first keeps repeated SetData calls from stacking click handlers on one
                // button.
                skipButton.onClick.RemoveAllListeners();
                skipButton.onClick.AddListener(async () =>
                {
                    // The handler reads the field at click time, not the argument. After a Skipped
                    // result it removes itself so later clicks do nothing, while onClick, if
                    // given, receives every result.
                    var result = await this.skippable.TrySkipAsync(null);
                    if (result == SkipResult.Skipped) skipButton.onClick.RemoveAllListeners();
                    onClick?.Invoke(result);
                });
            }
        }

        private string CostValue
        {
            set
            {
                // SkipCostTxt is looked up lazily in self or children. If it is missing, the set
                // is ignored and the lookup is retried on the next set. An empty or null value
                // hides the text object.
                if (costText == null)
                {
                    costText = gameObject.GetComponentInSelfOrChild<Text>("SkipCostTxt");
                    if (costText == null) return;
                }
                
                costText.text = value;
                costText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        private string ButtonText
        {
            set
            {
                // Uses the same lazy lookup and empty-hides rule as CostValue, applied to SkipTxt.
                if (buttonText == null)
                {
                    buttonText = gameObject.GetComponentInSelfOrChild<Text>("SkipTxt");
                    if (buttonText == null) return;
                }

                buttonText.text = value;
                buttonText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        protected override void PerformUpdate()
        {
            var totalTime = skippable.TotalTime;
            var timeLeft = skippable.TimeLeft;
            var secondsLeft = TimeLeftNoFractions;

            // float.MaxValue marks an endless timer, so timeout only happens for a finite timer
            // whose whole seconds reached zero. Disabling the component stops further updates
            // before OnTimeout runs.
            if (timeLeft < float.MaxValue && secondsLeft <= 0)
            {
                CostValue = string.Empty;
                TimeValue = string.Empty;
                enabled = false;

                OnTimeout();
            }
            else
            {
                var skipMode = skippable.SkipMode;
                var buttonPrefix = string.Empty;

                switch (skipMode)
                {
                    case SkipMode.Disabled:
                        CostValue = string.Empty;
                        fitBucksIcon.gameObject.SetActive(false);
                        advertisementIcon.gameObject.SetActive(false);

                        skipButton?.gameObject.SetActive(false);

                        break;
                    case SkipMode.CostOrFree:
                        var skipCost = skippable.SkipCost;
                        // A missing cost or a missing FitBucks entry counts as 0, which makes the
                        // skip free.
                        var fbAmount = skipCost?.FitBucks()?.Amount ?? 0;

                        if (skipCost == null || fbAmount <= 0)
                        {
                            buttonPrefix = Loc.Get("idFree");
                            CostValue = string.Empty;
                            fitBucksIcon.gameObject.SetActive(false);
                            advertisementIcon.gameObject.SetActive(false);
                            skipButton.interactable = true;
                            skipButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            buttonPrefix = Loc.Get("idSkip");
                            CostValue = PrintHelper.FormatCurrencyAmount(fbAmount);
                            skipButton.interactable = true;
                            fitBucksIcon.gameObject.SetActive(true);
                            advertisementIcon.gameObject.SetActive(false);
                            skipButton.interactable = true;
                            skipButton?.gameObject.SetActive(fbAmount >= 0);
                        }

                        break;

                    case SkipMode.Advertisement:
                        buttonPrefix = Loc.Get("idSkip");
                        CostValue = string.Empty;
                        fitBucksIcon.gameObject.SetActive(false);
                        advertisementIcon.gameObject.SetActive(true);
                        skipButton.interactable = true;
                        skipButton.gameObject.SetActive(true);
                        break;
                }

                // A ratio below 1 is appended as a truncated percentage; for example, 0.755 adds "
                // 75%" to the prefix. At 1 or more only the prefix shows, and a mode not listed
                // above leaves the prefix empty.
                var skipChance = skippable.SkipSettings.SkipRatio;

                ButtonText = skipChance < 1f ? buttonPrefix + $" {(int) (skipChance * 100f)}%" : buttonPrefix;

                // This overrides the interactable values set inside the switch. The button stays
                // clickable only when the mode is not Disabled and the optional callback, if
                // given, returns true.
                if (skipButton != null)
                    skipButton.interactable = skipMode != SkipMode.Disabled
                                              && (onEnableButtonCheckCallback == null || onEnableButtonCheckCallback());

                TimeValue = TimeLeft >= float.MaxValue
                    ? "∞"
                    : PrintHelper.GetTimeString(TimeSpan.FromSeconds(TimeLeftNoFractions));
            }

            // Endless times fill the bar, and a non-positive total empties it, which also avoids
            // dividing by zero. Otherwise the bar shows the elapsed share: total 60 and left 15
            // give 0.75.
            if (timeLeft >= float.MaxValue || totalTime >= float.MaxValue)
            {
                durationBar.value = 1f;
            }
            else if (totalTime <= 0f || TimeLeft > totalTime)
            {
                durationBar.value = 0f;
            }
            else
            {
                durationBar.value = 1f - (timeLeft / totalTime);
            }
        }

        /// <summary>
        /// Once the skippable is dropped, SetData must run again before the next update.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            skippable = null;
            skipButton?.onClick.RemoveAllListeners();
        }
    }
}
