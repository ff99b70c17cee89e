using UnityEngine;
using System;
using System.Collections;

namespace GalraLio.MyGym.View.UI.HUD.Skip
{
    /// <summary>
    /// Skip panel is for skip/insta-finish/remaining-time popup common panel class.
    /// </summary>
    /// <seealso cref="GalraLio.MyGym.View.UI.HUD.SlidingPanel" />
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Skip Panel")]
    public class SkipPanel : SlidingPanel
    {
        /// <summary> The skip icon</summary>
        private SkipIcon skipIcon = null;
        /// <summary> The coroutine for check how hide panel</summary>
        private IEnumerator hideCheckJob = null;
        /// <summary> Is we ignore press escape button or not</summary>
        private bool ignoreEscapeButtonPress = false;

        /// <summary> Obj of skip button</summary>
        private GameObject btnObj;

        private void Awake()
        {
            skipIcon = transform.GetComponent<SkipIcon>();

            // This requires a child named exactly "SkipBtn". Find returns null otherwise, and
            // .gameObject then throws.
            btnObj = transform.Find("SkipBtn").gameObject;
        }

        /// <summary>
        /// Update is called every frame, if the MonoBehaviour is enabled.
        /// React on escape key down for hide panel
        /// </summary>
        private void Update()
        {
            // Close by escape key press
            if (Input.GetKey(KeyCode.Escape) && !ignoreEscapeButtonPress)
                Hide();
        }

        /// <summary>
        /// Display skip menu with passed params
        /// </summary>
        /// <param name="totalTime">The total working timeof object which we use for finish calculation and cost calculation</param>
        /// <param name="endTime">The time when end work object</param>
        /// <param name="animate">if set to <c>true</c> [animate]</param>
        /// <param name="getSkipCostCallback">The get skip cost callback function</param>
        /// <param name="onClick">The on click callback function</param>
        /// <param name="onHideCheck">The on check if need hide panel callback function</param>
        /// <param name="onEnableButtonCheckCallback">The on check need enable "Skip" button or not callback function</param>
        /// <param name="skipName">The name which will show in caption of skip panel</param>
        public void Display(TimeSpan totalTime, DateTime endTime, bool animate, Func<int, int> getSkipCostCallback, Action onClick,
			Func<bool> onHideCheck = null, Func<bool> onEnableButtonCheckCallback = null, string skipName = "")
        {
            // Any earlier check job is stopped first, so repeated Display calls never leave two
            // jobs hiding the panel.
            CancelHideCheckJob();
            Show();

            if (skipIcon != null)
            {
                // The panel hides before onClick runs, so the callback sees the panel already
                // closed.
                skipIcon.SetData(totalTime, endTime, getSkipCostCallback, () =>
                {
                    Hide();
                    onClick?.Invoke();
                }, false, Hide, onEnableButtonCheckCallback);

                skipIcon.caption = skipName;
            }

            // Initialize and start hide check job if need it
            if (onHideCheck != null)
            {
                // The enumerator is stored so StopCoroutine can later stop this exact instance.
                hideCheckJob = HideCheckJob(onHideCheck);
                StartCoroutine(hideCheckJob);
            }

            // Animation for skip button 
            if (animate)
            {
                // The button starts at zero scale and the tween grows it back, which gives the
                // pop-in effect.
                btnObj.transform.localScale = Vector3.zero;
                btnObj.GetComponent<Actions.LeanTweenTransform>().RunTween(0);
            }
        }

        /// <summary>
        /// Hides this panel with animation
        /// </summary>
        public override void Hide()
        {
            // The isShown check makes Hide safe to call repeatedly, for example from Update on
            // every frame that Escape is held.
            if (isShown)
            {
                if (skipIcon != null)
                {
                    skipIcon.Reset();
                }

                // Stop hide check job
                CancelHideCheckJob();

                base.Hide();
            }
        }

        /// <summary>
        /// Sets the ignore button handling mode and disable window interactivity
        /// </summary>
        /// <param name="ignore">if set to <c>true</c> [ignore].</param>
        public void SetIgnoreButtonHandlingMode(bool ignore)
        {
            ignoreEscapeButtonPress = ignore;
        }

        /// <summary>
        /// Cancel hide check job if it has started
        /// </summary>
        private void CancelHideCheckJob()
        {
            if (hideCheckJob != null)
            {
                StopCoroutine(hideCheckJob);
                hideCheckJob = null;
            }
        }

        /// <summary>
        /// Job for hide panel on condition.
        /// </summary>
        /// <param name="onHideCheck">The on check if need hide panel callback function</param>
        private IEnumerator HideCheckJob(Func<bool> onHideCheck)
        {
            // Wait one frame
            yield return null;

            if (onHideCheck != null)
            {
                yield return new WaitUntil(() => onHideCheck());
            }

            // The reference is cleared before Hide. Otherwise Hide's CancelHideCheckJob would try
            // to stop this coroutine while it is still running.
            hideCheckJob = null;

            Hide();

            yield break;
        }
    }
}
