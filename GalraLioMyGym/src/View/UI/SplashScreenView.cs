/*
 * A loading splash that shows progress, version and tips, and animates in and out through a tween
 * on its background. A state value tracks whether it is hidden, showing, hiding or shown. Show and
 * Hide start a tween and finish through DoShow or DoHide, or call those directly when forced or
 * when no tween exists. A call that finds the splash already in the target state runs its callback
 * at once. A coroutine first shows the label's default tip, then later replaces it with a random
 * localized one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

using GalraLio.MyGym.View;


namespace GalraLio.MyGym.View.UI
{
    public class SplashScreenView : UIGenericMonoBehaviour
    {
        private enum State
        {
            Hidden, 
            Showing, 
            Hiding, 
            Shown
        }

        /// <summary>
        /// Delay after which initial hint message is replaced
        /// with a random hint.
        /// </summary>
        [SerializeField, Tooltip("Delay after which initial hint message is replaced with a random hint.")]
        protected float splashScreenTipDelay = 1f;

        private State state;

        public string progressText
        {
            set
            {
                // Null hides the label and leaves its text alone. An empty string shows the
                // localized text for idLoadingBar; anything else is shown as given.
                if (value != null)
					genericView.SetText("txtProgress", (value != string.Empty) ? value : Data.Loc.Get("idLoadingBar"));
                genericView.SetActive("txtProgress", value != null);
            }
        }
        public string tipText
        {
            set
            {
                // Null leaves the text alone and enables the label's LocalizationHelper; any other
                // value is written and the helper is disabled.
                if (value != null)
                    genericView.SetText("txtTip", value);
                genericView.GetComponent<LocalizationHelper>("txtTip").enabled = (value == null);
            }
        }
        public bool tipOn
        {
            set { genericView.SetActive("txtTip", value); }
        }
        public string versionText
        {
            get
            {
                // Returns an empty string when the label is missing.
                Text versionLabel = genericView.GetComponent<Text>("txtVersion");
                return versionLabel != null ? versionLabel.text : string.Empty;
            }
            set
            {
                if (value != null)
                    genericView.SetText("txtVersion", value);
            }
        }
        public bool progressOn
        {
            set { genericView.SetActive("sliderProgress", value); }
        }
        public float progressValue
        {
            set { genericView.SetSliderValue("sliderProgress", value); }
        }

        private void Awake()
        {
            // The label's own text serves as the format: "v{0}" becomes v followed by
            // Application.version. After that the placeholder is gone, so this works only once.
            versionText = string.Format(versionText, Application.version);
        }

        private void Start()
        {
            // The splash starts out visible, so an early Show only runs its callback.
            state = State.Shown;
            StartCoroutine(SetRandomSplashTipJob());
        }

        public void Show(Action onComplete = null, bool forceImmediate = false)
        {
            // A Show during Showing or Hiding also takes this branch and starts the animation
            // again.
            if (state != State.Shown)
            {
                tipOn = false;

                gameObject.SetActive(true);
                // The parent is activated too, since the splash cannot appear under an inactive
                // parent. Both must be active before StartCoroutine, which Unity refuses on an
                // inactive object.
                gameObject.transform.parent.gameObject.SetActive(true);
                
                StartCoroutine(SetRandomSplashTipJob());

                LeanTweenTransform splashTween = genericView.GetComponent<LeanTweenTransform>("splashBG");
                if (!forceImmediate && splashTween != null)
                {
                    // Cancels tween 0, the one Hide runs, before running tween 1; DoShow is called
                    // from that tween's callback.
                    splashTween.CancelTween(0);
                    state = State.Showing;
                    splashTween.RunTween(1, 
                        () => {
                            DoShow(onComplete);
                        }
                    );
                }
                else
                {
                    DoShow(onComplete);
                }
            }
            else
            {
                if (onComplete != null)
                    onComplete();
            }
        }

        public void Hide(Action onComplete = null, bool forceImmediate = false)
        {
            if (state != State.Hidden)
            {
                // Progress and tip are turned off immediately, before any animation.
                progressOn = false;
                tipOn = false;

                LeanTweenTransform splashTween = genericView.GetComponent<LeanTweenTransform>("splashBG");
                if (!forceImmediate && splashTween != null)
                {
                    splashTween.CancelTween(1);
                    state = State.Hiding;
                    splashTween.RunTween(0, 
                        () => {
                            DoHide(onComplete);
                        }
                    );
                }
                else
                {
                    DoHide(onComplete);
                }
            }
            else
            {
                if (onComplete != null)
                    onComplete();
            }
        }

        private void DoShow(Action onComplete)
        {
            state = State.Shown;
            if (onComplete != null)
                onComplete();
        }

        private void DoHide(Action onComplete)
        {
            // Only this object is deactivated and its parent stays active; Show reactivates both.
            gameObject.SetActive(false);
            state = State.Hidden;
            if (onComplete != null)
                onComplete();
        }

        private IEnumerator SetRandomSplashTipJob()
        {
            // Set the teaching hint as a first tip
            tipText = null;
            tipOn = true;

            // The default tip stays up for at least one frame, even when the delay is zero.
            yield return null;

            // Wait a bit and replace the tip with a random select
            if (splashScreenTipDelay > 0f)
            {
                yield return new WaitForSeconds(splashScreenTipDelay);
            }
            // When no message keys exist, SelectRandomTip returns an empty string, and that is
            // written as well.
            string tip = SelectRandomTip("LoadingTipFormat", "LoadingTipMessage");
            if (tip != null)
            {
                tipText = tip;
            }
        }

        private string SelectRandomTip(string formatLocKey, string messageLocKeyPrefix)
        {
            int count = Loc.CountWithPrefix(messageLocKeyPrefix);
            if (count > 0)
            {
                // Random.Range with ints excludes the upper bound, so with count 5 the index runs
                // from 0 to 4. The chosen message is passed into the format string under
                // formatLocKey.
                return Loc.Get(formatLocKey, Loc.GetWithPrefix(messageLocKeyPrefix, UnityEngine.Random.Range(0, count)));
            }
            return string.Empty;
        }
    }
}
