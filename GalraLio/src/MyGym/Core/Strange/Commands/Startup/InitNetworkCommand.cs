/*
 * Connects to the server during startup and holds the command sequence until the outcome is
 * handled. Execute retains itself, dispatches the Connecting and Connected loading steps around
 * BootAsync with the configured timeouts, and releases straight away on success. On failure it
 * queues a localized modal chosen by status. Release is called only from the modal's continue
 * actions, while the quit and update actions dispatch QuitFromApp instead.
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using System;
    using Signals;
    using View.UI;
    using Network;
    using Network.Core;
    using PlatformSpecific;
    using Data;
    using strange.extensions.command.impl;

    public class InitNetworkCommand : Command
    {
        # region Injection

        [Inject]
        public NetworkSettings     NetworkSettings           { get; set; }

        [Inject]
        public IServerApi          ServerApi                 { get; set; }

        [Inject]
        public PerformingLoadingStep PerformingLoadingStep       { get; set; }

        [Inject]
        public IStoreOpener        StoreOpener               { get; set; }

        [Inject]
        public QuitFromApp         QuitFromApp { get; set; }

        [Inject]
        public IModalConfirmWindow ModalConfirmWindow        { get; set; }

        # endregion !Injection

        //CONNECT PHASE

        public override async void Execute()
        {
            Retain();

            PerformingLoadingStep.Dispatch(LoadingStep.Connecting);
            var response = await ServerApi.BootAsync(NetworkSettings.Data.startupLoginConnectionTimeout,
                NetworkSettings.Data.startupLoginTimeout);
            PerformingLoadingStep.Dispatch(LoadingStep.Connected);

            // A transport-level failure takes precedence; the server-side Status is used only when
            // GenericStatus is OK. For example, GenericStatus OK with Status OutdatedVersion gives
            // OutdatedVersion.
            var status = response.GenericStatus != GenericNetworkStatus.OK ? response.GenericStatus : response.Status;
            if (status != GenericNetworkStatus.OK)
            {
                var okMessage = Loc.Get("StartupSyncTryAgain");
                // Keys join the enum name and the status, for example
                // GenericNetworkStatusServerMaintenanceHeader. For the message key, okMessage is
                // passed to Loc.Get as an extra argument.
                var title = Loc.Get(nameof(GenericNetworkStatus) + status + "Header");
                var message = Loc.Get(nameof(GenericNetworkStatus) + status + "Message", okMessage);
                var okButtonName = Loc.Get("idContinue");
                var quitButtonName = Loc.Get("idQuitGame");

                // A status without a matching case queues no modal, and because of the return
                // below it is not released here.
                switch (status)
                {
                    case GenericNetworkStatus.ServerMaintenance:
                        // The maintenance text from the response result is passed to Loc.Get for
                        // the message, with an empty string in place of okMessage.
                        message = Loc.Get(nameof(GenericNetworkStatus) + status + "Message", string.Empty,
                            response.Result.maintenanceMessage);
                        ModalConfirmWindow.QueueModalConfirmMessage(title, message,
                            () => { Release(); },
                            okButtonName,
                            QuitApp,
                            quitButtonName);
                        break;

                    case GenericNetworkStatus.OutdatedVersion:
                        // The primary button opens the store and quits. The secondary button
                        // releases, so startup can go on with the outdated version.
                        ModalConfirmWindow.QueueModalConfirmMessage(title, message,
                            OpenStore,
                            Loc.Get("UpdateGameButton"),
                            () => { Release(); }, Loc.Get("idContinue"));
                        break;

                    case GenericNetworkStatus.NetworkUnavailable:
                    case GenericNetworkStatus.ConnectionFailed:
                    case GenericNetworkStatus.NotInitialized:
                        message = Loc.Get(nameof(GenericNetworkStatus) + status + "Message",
                            Loc.Get("StartupSyncNetworkError"));
                        ModalConfirmWindow.QueueModalConfirmMessage(title, message,
                            () => { Release(); },
                            okButtonName,
                            null, Loc.Get("idContinue"), View.UI.ModalConfirmWindow.IconType.NetworkConnection);
                        break;
                    case GenericNetworkStatus.InvalidResponse:
                    case GenericNetworkStatus.InvalidRequest:
                        ModalConfirmWindow.QueueModalConfirmMessage(title, message,
                            () => { Release(); },
                            okButtonName,
                            null, Loc.Get("idContinue"));
                        break;
                }

                return;
            }

            Release();
        }

        /// <summary>
        /// Dispatches QuitFromApp with false, the same value the OBB error path uses.
        /// </summary>
        private void QuitApp()
        {
            QuitFromApp.Dispatch(false);
        }

        /// <summary>
        /// Opens the store first, then dispatches the quit.
        /// </summary>
        private void OpenStore()
        {
            StoreOpener.OpenStore();
            QuitFromApp.Dispatch(false);
        }
    }
}
