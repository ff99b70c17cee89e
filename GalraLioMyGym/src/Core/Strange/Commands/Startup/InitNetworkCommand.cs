/*
 * Connects to the server at startup and, for anything other than a plain OK, queues a modal dialog
 * chosen by the resulting status. The command retains itself for the whole flow. It is released
 * when the boot succeeds, when the player continues offline, or when they skip a soft update.
 * Update choices are reported to analytics and dispatch QuitFromApp after opening the store.
 * Loading-step signals mark the start and end of the connection attempt.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;
using UnityEngine;
using IconType = GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType;

// ReSharper disable once CheckNamespace
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitNetworkCommand : Command
    {
        [Inject] public NetworkSettings NetworkSettings { get; set; }
        [Inject] public IServerApi ServerApi { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }
        [Inject] public IStoreOpener StoreOpener { get; set; }
        [Inject] public ContactSupportRequest ContactSupportRequest { get; set; }
        [Inject] public QuitFromApp QuitFromApp { get; set; }
        [Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }
        [Inject] public MyGym.Core.Analytics.IAnalytics Analytics { get; set; }

        public override async void Execute()
        {
            // Retain keeps the command from completing when Execute returns at the first await.
            // Release then happens in the success branch or in a dialog callback.
            Retain();

            PerformingLoadingStep.Dispatch(LoadingStep.Connecting);
            ApiResponse<GenericNetworkStatus, BootData> response =
                await ServerApi.BootAsync(NetworkSettings.Data.startupLoginConnectionTimeout,
                    NetworkSettings.Data.startupLoginTimeout);
            PerformingLoadingStep.Dispatch(LoadingStep.Connected);

            // GenericStatus takes precedence, and Status is read only when GenericStatus is OK.
            // For example, GenericStatus ConnectionFailed gives ConnectionFailed, while
            // GenericStatus OK with Status ServerMaintenance gives ServerMaintenance.
            GenericNetworkStatus status = response.GenericStatus == GenericNetworkStatus.OK
                ? response.Status
                : response.GenericStatus;

            Debug.LogWarning($"Connection status: {status}");

            // Only OK with IsNewestApi false finishes silently, while OK with IsNewestApi true
            // falls through to the ObsoleteVersion dialog.
            if (status == GenericNetworkStatus.OK && !response.IsNewestApi)
            {
                Release();
                return;
            }

            // IsNewestApi overrides every status, error ones included, so in that case the dialog
            // shown is always the ObsoleteVersion one.
            if (response.IsNewestApi)
                status = GenericNetworkStatus.ObsoleteVersion;

            // Localization keys are built from the enum name plus the status, e.g.
            // ServerMaintenance gives GenericNetworkStatusServerMaintenanceHeader and
            // GenericNetworkStatusServerMaintenanceMessage. The try-again text is passed as an
            // extra argument to the message lookup.
            string customMessage = Loc.Get("StartupSyncTryAgain");
            string header = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Header");
            string message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", customMessage);

            string okButtonText;
            string cancelButtonText;

            switch (status)
            {
                // Maintenance rebuilds the message with the server's maintenance text as an
                // argument. Continue goes offline, and the cancel button dispatches QuitFromApp
                // with false.
                case GenericNetworkStatus.ServerMaintenance:
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", "",
                        response.Result.maintenanceMessage);

                    okButtonText = Loc.Get("idContinue");
                    cancelButtonText = Loc.Get("idQuitGame");
                    ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline,
                        okButtonText, () => { QuitFromApp.Dispatch(false); }, cancelButtonText,
                        IconType.Default);

                    break;
                // Soft update: Update opens the store and dispatches QuitFromApp, while Not Now
                // releases the command without setting offline mode.
                case GenericNetworkStatus.ObsoleteVersion:
                    okButtonText = Loc.Get("UpdateGameButton");
                    cancelButtonText = Loc.Get("idContinue");
                    ModalConfirmWindow.QueueModalConfirmMessage(header, message,
                        () => UserReactionHandler(status, "Update"), okButtonText,
                        () => UserReactionHandler(status, "Not Now"), cancelButtonText,
                        IconType.Default);
                    break;

                // Hard update has no continue option, and its cancel button leads to a support
                // request.
                case GenericNetworkStatus.OutdatedVersion:
                    okButtonText = Loc.Get("UpdateGameButton");
                    cancelButtonText = Loc.Get("CantUpdateGameButton");
                    ModalConfirmWindow.QueueModalConfirmMessage(header, message,
                        () => UserReactionHandler(status, "Update"),
                        okButtonText,
                        () => UserReactionHandler(status, "Cant"),
                        cancelButtonText, IconType.Default);
                    break;

                // The three network-failure statuses share one layout: network error text, the
                // network icon and both buttons labelled Continue. Only the OK callback is set,
                // and it goes offline.
                case GenericNetworkStatus.ConnectionFailed:
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message",
                        Loc.Get("StartupSyncNetworkError"));
                    okButtonText = Loc.Get("idContinue");
                    ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline, okButtonText, null,
                        Loc.Get("idContinue"), IconType.NetworkConnection);
                    break;

                case GenericNetworkStatus.NetworkUnavailable:
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message",
                        Loc.Get("StartupSyncNetworkError"));
                    okButtonText = Loc.Get("idContinue");
                    ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline, okButtonText, null,
                        Loc.Get("idContinue"), IconType.NetworkConnection);
                    break;

                case GenericNetworkStatus.NotInitialized:
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message",
                        Loc.Get("StartupSyncNetworkError"));
                    okButtonText = Loc.Get("idContinue");
                    ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline, okButtonText, null,
                        Loc.Get("idContinue"), IconType.NetworkConnection);
                    break;

                // Invalid request or response keeps the generic message built above and the
                // default icon, with Continue going offline.
                case GenericNetworkStatus.InvalidResponse:
                case GenericNetworkStatus.InvalidRequest:
                    okButtonText = Loc.Get("idContinue");
                    ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline, okButtonText, null,
                        Loc.Get("idContinue"), IconType.Default);
                    break;
            }
        }

        /// <summary>
        /// LaunchGameCommand stops waiting for the IAP store once ServerApi.Offline is true, so
        /// startup can go on without a connection.
        /// </summary>
        private void GoToOffline()
        {
            ServerApi.Offline = true;
            Release();
        }
       
        /// <summary>
        /// The reaction is reported with Type Hard for OutdatedVersion and Soft otherwise
        /// (ObsoleteVersion). The reaction strings must match the literals passed from the dialog
        /// callbacks above, or no case runs.
        /// </summary>
        private void UserReactionHandler(GenericNetworkStatus status, string reaction)
        {
            Analytics?.GameEvent("Application Update", 
                new GameEventParam("Type", 
                    GenericNetworkStatus.OutdatedVersion.Equals(status) ? "Hard" : "Soft"),
                new GameEventParam("React", reaction));
            
            switch (reaction)
            {
                case "Not Now":
                    Release();
                    break;
                case "Update":
                    StoreOpener?.OpenStore();
                    QuitFromApp?.Dispatch(false);
                    break;
                case "Cant":
                    // The support request is prefilled with a topic and a greeting built from the
                    // Unity product and company names.
                    string topicText = $"{Application.productName} improvements";
                    string messageText = $"Hello {Application.companyName}!\n\n";

                    ContactSupportRequest.Dispatch(new SupportRequest
                    {
                        Topic = topicText,
                        Message = messageText
                    });
                    break;
            }
        }
    }
}
