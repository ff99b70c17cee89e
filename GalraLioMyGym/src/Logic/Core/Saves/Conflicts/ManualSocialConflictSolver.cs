/*
 * Settles a clash between the device progress and the save held for a social network profile,
 * returning a task that completes with true once a choice is applied. SolveSocialConflict parses
 * the profile's save, then decides on its own (no save keeps the device, a first session takes the
 * cloud) or shows both saves' progress and lets the player pick. The choice runs through
 * OnUseDevice or OnUseCloud. These read the network, id and parsed save from fields set by the
 * latest call and complete tcs.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public class ManualSocialConflictSolver : ISocialConflictSolver
    {
        [Inject]
        public SavePipeline SavePipeline { get; set; }
        [Inject]
        public FriendsExpired FriendsExpired { get; set; }
        [Inject]
        public Session Session { get; set; }
        [Inject]
        public SaveHolder SaveHolder { get; set; }
        [Inject]
        public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject]
        public RestoreMyGym RestoreMyGym { get; set; }
        [Inject("Offline")]
        public ISaveIoWorker LocalSaver { get; set; }
        [Inject]
        public IServerApi ServerApi { get; set; }
        [Inject]
        public QuitFromApp QuitFromApp { get; set; }


        [Inject]
        public IConflictView ConflictView { get; set; }
        [Inject]
        public IStoreOpener StoreOpener { get; set; }
        [Inject]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }
        [Inject]
        public Game Game { get; set; }

        /// <summary>
        /// These fields are set by each SolveSocialConflict call and read by the OnUse callbacks,
        /// which take no arguments.
        /// </summary>
        private SocialNetworkType socialNetwork;
        private SaveModel conflictedSaveModel;
        private string idInNetwork;

        /// <summary>
        /// Made anew for each conflict (the solver is one for the game), so each one waits for its
        /// own resolution.
        /// </summary>
        private TaskCompletionSource<bool> tcs;

        public async Task<bool> SolveSocialConflict(
            SocialNetworkType conflictedSocialNetwork,
            string conflictedSave,
            string idInNetwork
        )
        {
            tcs = new TaskCompletionSource<bool>();
            this.idInNetwork = idInNetwork;
            socialNetwork = conflictedSocialNetwork;
            if (!string.IsNullOrEmpty(conflictedSave))
            {
                var conflictedSaveResult = await SavePipeline.GetSaveModelAsync(new StringSaveReader(), conflictedSave);
                conflictedSaveModel = conflictedSaveResult.SaveModel;
                // A save marked as coming from a newer build is not offered for choice; the
                // message asks for an update, and its confirm action opens the store and
                // dispatches the quit.
                if (conflictedSaveModel.CameFromNewBuild)
                {
                    ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get("SaveGameLoadingFailedHeader"), Loc.Get("StartupErrorOldClient"), () =>
                    {
                        StoreOpener.OpenStore();
                        QuitFromApp.Dispatch(false);
                    }, Loc.Get("UpdateGameButton"), null, string.Empty, GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
                    // Nothing on this path completes tcs, so the caller keeps waiting.
                    return await tcs.Task;
                }
            }
            else
            {
                // The linked profile has no save, so there is no cloud progress to choose and the
                // device progress is kept.
                OnUseDevice();
                return await tcs.Task;
            }

            var conflictedSaveMeta = conflictedSaveModel.Meta();

            // On a first session the cloud save is taken without asking.
            if (Game.IsFirstSession)
            {
                OnUseCloud();
                return await tcs.Task;
            }

            // The device side is read through the save worker injected under "Offline".
            var deviceSave = await SavePipeline.GetSaveModelAsync(LocalSaver, null);

            var currentSave = deviceSave.SaveModel.Meta();

            var expLevels = new ExperienceLevels(DataTables.instance.experienceLevels);

            // OnUseCloud is passed first and OnUseDevice second; whichever the player picks
            // completes tcs.
            ConflictView.ShowSocialConflict(new ConflictViewData
            {
                DeviceLevel = currentSave.Level,
                DeviceExp = currentSave.Exp.ToString(),
                DeviceExpRatio = expLevels.GetExpRatio(currentSave.Exp, currentSave.Level),
                DeviceDateAgo = System.DateTime.UtcNow - currentSave.LastSave,
                CloudLevel = conflictedSaveMeta.Level,
                CloudExp = conflictedSaveMeta.Exp.ToString(),
                CloudExpRatio = expLevels.GetExpRatio(conflictedSaveMeta.Exp, conflictedSaveMeta.Level),
                CloudDateAgo = System.DateTime.UtcNow - conflictedSaveMeta.LastSave
            }, OnUseCloud, OnUseDevice);

            return await tcs.Task;
        }

        private async void OnUseDevice()
        {
            // Asks the server to relink the stored network and id; tcs completes with true once
            // that call returns.
            await ServerApi.RelinkSocialNetworkAsync(socialNetwork, idInNetwork);

            tcs.SetResult(true);
        }

        private async void OnUseCloud()
        {
            var response = await ServerApi.RestoreAccountFromSocialNetworkAsync(socialNetwork, idInNetwork);

            // On a failed response the method returns before SetResult, so the awaiting
            // SolveSocialConflict does not complete.
            if (!response.IsOk) return;

            // Saving is disabled before the waiting caller goes on and before the snapshot and
            // logout, so the current device state cannot overwrite the restored cloud save during
            // reload.
            ChangeSaveBehaviour.Dispatch(Serialization.SaveBehaviour.SaveDisabled, SaveBlockingContext.Reloading);
            // The tcs is created without RunContinuationsAsynchronously, so SetResult can run the
            // waiting caller's continuation inline, before the snapshot below.
            tcs.SetResult(true);

            // Wraps the parsed cloud save as remote save data in SaveHolder's snapshot before the
            // logout and the restore dispatch.
            SaveHolder.MakeSnapshot(new RemoteSaveData(conflictedSaveModel));

            Session.Logout();

            RestoreMyGym.Dispatch();
        }
    }
}
