/*
 * Shows a HUD icon for the current network status, and opens a confirm window when a status is
 * reported. A status-to-icon table set in the inspector drives both parts. A status with an entry
 * makes the icon visible with that entry's sprite and a localized hint; a status without an entry
 * hides the whole object. Start subscribes to both signals and applies the checker's cached status
 * once, and OnDestroy removes the listeners.
 */
using System;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using UnityEngine.UI;
using InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public class InternetCheckerView : View
    {
        [JetBrains.Annotations.UsedImplicitly]
        protected override void Start()
        {
            base.Start();

            NetworkStatusChanged.AddListener(OnNetworkStatusChanged);
            ReportNetworkStatus.AddListener(OnReportNetworkStatus);

            // The hint component is optional; when it is present, it is anchored to hintRoot and
            // shown without delay.
            hint = GetComponent<UIHintBehaviour>();
            if (hint != null)
            {
                hint.customTransform = hintRoot;
                hint.delay = 0;
            }

            // Applies the cached status so the icon is correct before any change signal arrives.
            OnNetworkStatusChanged(NetworkStatusChecker.CachedStatus);
        }

        private void OnReportNetworkStatus(GenericNetworkStatus networkStatus)
        {
            // The window is built later through the coroutine provider, not inside the signal
            // handler. A status with no icon entry still shows the window, only without an icon.
            Coroutiner.DelayedInvoke(() =>
            {
                // Looks up GUIRoot each time a status is reported; its confirmWnd shows the
                // window.
                var panels = UnityEngine.Object.FindObjectOfType<GUIRoot>();
                Sprite alertIcon = null;
                var iconIndex = Array.FindIndex(networkStatusIcons, x => x.status == networkStatus);
                if (iconIndex >= 0)
                {
                    alertIcon = networkStatusIcons[iconIndex].icon;
                }

                // The header key is the status enum's type name, then the value's name, then
                // "Header"; the body always uses the same fixed key.
                panels.confirmWnd.OnCustom(
                    Loc.Get(networkStatus.GetType().Name + networkStatus.ToString() + "Header"),
                    Loc.Get("inAppPurchaseNotAvailableMessage"),
                    null,
                    false,
                    null,
                    -1,
                    alertIcon);
            });
            
        }

        [InspectorHelpers.ReorderableList]
        public GenericNetworkStatusIcon[] networkStatusIcons;
        
        [Inject]
        public NetworkStatusChanged NetworkStatusChanged { get; set; }

        [Inject]
        public INetworkStatusChecker NetworkStatusChecker { get; set; }

        [Inject]
        public ReportNetworkStatus ReportNetworkStatus { get; set; }

        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        [JetBrains.Annotations.UsedImplicitly]
        protected override void OnDestroy()
        {
            // These null checks cover the object being destroyed before injection has set the
            // signals.
            if (NetworkStatusChanged != null)
            {
                NetworkStatusChanged.RemoveListener(OnNetworkStatusChanged);
            }

            if (ReportNetworkStatus != null)
            {
                ReportNetworkStatus.RemoveListener(OnReportNetworkStatus);
            }
        }

        private void OnNetworkStatusChanged(GenericNetworkStatus lastNetworkStatus)
        {
            var iconIndex = Array.FindIndex(networkStatusIcons,
                x => x.status == lastNetworkStatus);
            if (iconIndex >= 0)
            {
                icon.sprite = networkStatusIcons[iconIndex].icon;
                // The object is reactivated here after an earlier status without an entry hid it;
                // the listener is a plain delegate, so it still runs while the object is inactive.
                this.gameObject.SetActive(true);
                if (hint != null)
                {
                    hint.title = null;
                    // Builds the same key pattern as the reported-status header, but takes the
                    // type name from typeof instead of the runtime value.
                    hint.desc = Loc.Get(typeof(GenericNetworkStatus).Name + lastNetworkStatus + "Header");
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        [JetBrains.Annotations.EditorAssigned][SerializeField] protected RectTransform hintRoot;

        [SerializeField]
        [JetBrains.Annotations.EditorAssigned]
        protected UnityEngine.UI.Image icon;

        private UIHintBehaviour hint;
    }
}
