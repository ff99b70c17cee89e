/*
 * Shows a network status icon on the HUD and opens a confirmation dialog when a status is
 * reported. Both signal handlers look the status up in the editor-filled networkStatusIcons list.
 * A status change hides this object when no entry matches, while a reported status still opens the
 * dialog, just without an icon. Start subscribes to both signals and then applies the checker's
 * current status.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using Core.Network;
    using Loc = GalraLio.MyGym.Data.Loc;

    using JetBrains.Annotations;

    using System;

    using InspectorHelpers;
    using Core.Strange;
    using Core.Strange.Signals;
    using Data;

    using UnityEngine;
    using UnityEngine.UI;

    using Base;
    using Logic.PlayerProfile.Facade;
    using Logic.Core;

    public class InternetCheckerView : strange.extensions.mediation.impl.View
    {
        [EditorAssigned]
        [SerializeField]
        protected RectTransform hintRoot;

        [SerializeField, EditorAssigned]
        protected Image icon;

        private UIHintBehaviour hint;

        /// <summary>
        /// Each entry pairs a status with its sprite; the first entry matching a status wins.
        /// </summary>
        [ReorderableList]
        public GenericNetworkStatusIcon[] networkStatusIcons;

        [Inject]
        public NetworkStatusChanged NetworkStatusChanged { get; set; }

        [Inject]
        public INetworkStatusChecker NetworkStatusChecker { get; set; }

        [Inject]
        public ReportNetworkStatus ReportNetworkStatus { get; set; }

        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();

            NetworkStatusChanged.AddListener(OnNetworkStatusChanged);
            ReportNetworkStatus.AddListener(OnReportNetworkStatus);

            hint = GetComponent<UIHintBehaviour>();
            if (hint != null)
            {
                // The hint is anchored to hintRoot and appears without delay.
                hint.customTransform = hintRoot;
                hint.delay = 0;
            }

            // Applied directly so the icon reflects the status already current at start, not only
            // later changes.
            OnNetworkStatusChanged(NetworkStatusChecker.CurrentStatus);
        }

        [UsedImplicitly]
        protected override void OnDestroy()
        {
            NetworkStatusChanged?.RemoveListener(OnNetworkStatusChanged);
            ReportNetworkStatus?.RemoveListener(OnReportNetworkStatus);
        }

        private void OnReportNetworkStatus(GenericNetworkStatus networkStatus)
        {
            // Deferred through the coroutine provider with a zero delay rather than run inside the
            // signal dispatch.
            Coroutiner.DelayedInvoke(() =>
            {
                var guiRoot = FindObjectOfType<GUIRoot>();
                Sprite icon = null;

                var iconIndex = Array.FindIndex(networkStatusIcons, x => x.status == networkStatus);
                if (iconIndex >= 0)
                {
                    icon = networkStatusIcons[iconIndex].icon;
                }

                // The header key joins the enum type name, the status name and "Header"; the
                // message key is the same for every status.
                guiRoot.confirmWnd.OnCustom(Loc.Get($"{typeof(GenericNetworkStatus).Name}{networkStatus.ToString()}Header"), Loc.Get("inAppPurchaseNotAvailableMessage"), null, false, null, -1, icon);
            }, 0f);
        }

        private void OnNetworkStatusChanged(GenericNetworkStatus lastNetworkStatus)
        {
            var iconIndex = Array.FindIndex(networkStatusIcons, x => x.status == lastNetworkStatus);
            if (iconIndex >= 0)
            {
                icon.sprite = networkStatusIcons[iconIndex].icon;
                gameObject.SetActive(true);

                if (hint != null)
                {
                    hint.title = null;
                    // Uses the same key pattern as the reported-status dialog header, so both show
                    // the same text for a given status.
                    hint.desc = Loc.Get($"{typeof(GenericNetworkStatus).Name}{lastNetworkStatus}Header");
                }
            }
            else
            {
                // A status with no icon entry hides the whole object, hint included.
                gameObject.SetActive(false);
            }
        }
    }
}
