/*
 * Sliding panel that hosts a SkipIcon. Display shows the panel and binds the icon so that a
 * Skipped or Failed result, or a timeout, hides it. It can also start a coroutine that hides the
 * panel once a caller condition holds, and pop the skip button in. Hide works only while shown,
 * cleans up the icon and stops that coroutine; Escape calls it unless ignore mode is on.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Skip
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Skip Panel")]
    public class SkipPanel : SlidingPanel
    {
        private SkipIcon skipIcon;
        private IEnumerator hideCheckJob;
        private bool ignoreEscapeButtonPress = false;
        private GameObject btnObj = null;

        [UsedImplicitly]
        private void Awake()
        {
            skipIcon = GetComponent<SkipIcon>();
            // Requires a direct child named SkipBtn; without one, the gameObject access throws.
            btnObj = transform.Find("SkipBtn").gameObject;
        }

        [UsedImplicitly]
        private void Update()
        {
            // GetKey is true on every frame the key is held; the IsShown guard in Hide makes the
            // repeated calls do nothing.
            if (Input.GetKey(KeyCode.Escape) && !ignoreEscapeButtonPress)
            {
                Hide();
            }
        }

        public void Display(ISkippable skippable, bool animate, Func<bool> onHideCheck = null, Func<bool> onEnableButtonCheckCallback = null, string skipName = "")
        {
            // Stopping any previous check first keeps an old condition from hiding the newly shown
            // panel.
            CancelHideCheckJob();

            Show();

            if (skipIcon != null)
            {
                skipIcon.SetData(skippable, skipResult =>
                {
                    if (skipResult == SkipResult.Skipped || skipResult == SkipResult.Failed)
                    {
                        Hide();
                    }
                }, Hide, onEnableButtonCheckCallback);
                skipIcon.Caption = skipName;
            }

            if (onHideCheck != null)
            {
                hideCheckJob = HideCheckJob(onHideCheck);
                StartCoroutine(hideCheckJob);
            }

            if (animate)
            {
                btnObj.transform.localScale = Vector3.zero;
                btnObj.GetComponent<Actions.LeanTweenTransform>().RunTween(0);
            }
        }

        public override void Hide()
        {
            if (!IsShown) return;

            skipIcon?.Cleanup();
            CancelHideCheckJob();

            base.Hide();
        }

        public void SetIgnoreButtonHandlingMode(bool ignore)
        {
            ignoreEscapeButtonPress = ignore;
        }

        private void CancelHideCheckJob()
        {
            if (hideCheckJob != null)
            {
                StopCoroutine(hideCheckJob);
                hideCheckJob = null;
            }
        }

        private IEnumerator HideCheckJob(Func<bool> onHideCheck)
        {
            // Waiting one frame keeps the condition from being evaluated in the same frame as
            // Display.
            yield return null;

            if (onHideCheck != null)
            {
                yield return new WaitUntil(() => onHideCheck());
            }

            // Clearing the field first means the CancelHideCheckJob call inside Hide finds nothing
            // and does not stop this running coroutine.
            hideCheckJob = null;
            Hide();
        }
    }
}
