/*
 * Lets the player resolve save conflicts through `IConflictView`. Both solvers show level,
 * experience, experience ratio and time since last save for the device and the other save.
 * `ManualConflictSolver` turns the view's choice callbacks into a `Task` result.
 * `ManualSocialConflictSolver` loads a conflicting save from a string and compares it with the
 * local save. It then asks the server to link the social network, either keeping the current
 * progress or restoring the other save. The `network` and `conflictedSaveModel` fields carry state
 * from `SolveSocialConflict` into the callbacks.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public class ManualConflictSolver : IManualConflictSolver
    {
        [Inject]
        public IConflictView ConflictView { get; set; }

        public async Task<SaveData> Solve(SaveData local, SaveData remote)
        {
            return await ResolveConflictAsync(local, remote);
        }

        private Task<SaveData> ResolveConflictAsync(SaveData local, SaveData remote)
        {
            SaveMetaInfo localData = local.Model.Meta();
            SaveMetaInfo remoteData = remote.Model.Meta();

            // The returned task completes only when a view callback fires. If neither fires,
            // `Solve` never returns; a second `SetResult` would throw, so only one callback should
            // run per call.
            var tcs = new TaskCompletionSource<SaveData>();

            var experienceProfile = new ExperienceLevels(DataTables.instance.experienceLevels);

            // The callback order matters: the first one picks the remote (cloud) save and the
            // second picks the local (device) save.
            ConflictView.Show(new ConflictViewData
                {
                    DeviceLevel = localData.Level,
                    DeviceExp = localData.Exp.ToString(),
                    DeviceExpRatio = experienceProfile.GetExpRatio(localData.Exp, localData.Level),
                    DeviceDateAgo = DateTime.UtcNow - localData.LastSave,
                    CloudLevel = remoteData.Level,
                    CloudExp = remoteData.Exp.ToString(),
                    CloudExpRatio = experienceProfile.GetExpRatio(remoteData.Exp, remoteData.Level),
                    CloudDateAgo = DateTime.UtcNow - remoteData.LastSave
                }, () =>
                {
                    tcs.SetResult(remote);
                },
                () =>
                {
                    tcs.SetResult(local);
                }
            );

            return tcs.Task;
        }
    }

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
        public IConflictView ConflictView { get; set; }

        private NetworkType network;
        private SaveModel conflictedSaveModel;

        /// <summary>
        /// Being `async void`, the method returns to its caller at the first `await`. A new call
        /// before the player chooses overwrites `network` and `conflictedSaveModel`, which are used
        /// by the callbacks.
        /// </summary>
        public async void SolveSocialConflict(string conflictedSave, NetworkType conflictedNetwork)
        {
            network = conflictedNetwork;

            // The parsed model is kept so `OnUseCloud` can snapshot it after the server confirms.
            conflictedSaveModel = await SavePipeline.GetSaveModelAsync(new StringSaveReader(), conflictedSave);

            SaveMetaInfo conflictedInfo = conflictedSaveModel.Meta();

            // The local save comes from the injected "Offline" worker, with a null source
            // argument.
            SaveMetaInfo localInfo = (await SavePipeline.GetSaveModelAsync(LocalSaver, null)).Meta();

            var experienceProfile = new ExperienceLevels(DataTables.instance.experienceLevels);

            ConflictView.ShowSocialConflict(new ConflictViewData
                {
                    DeviceLevel = localInfo.Level,
                    DeviceExp = localInfo.Exp.ToString(),
                    DeviceExpRatio = experienceProfile.GetExpRatio(localInfo.Exp, localInfo.Level),
                    DeviceDateAgo = DateTime.UtcNow - localInfo.LastSave,
                    CloudLevel = conflictedInfo.Level,
                    CloudExp = conflictedInfo.Exp.ToString(),
                    CloudExpRatio = experienceProfile.GetExpRatio(conflictedInfo.Exp, conflictedInfo.Level),
                    CloudDateAgo = DateTime.UtcNow - conflictedInfo.LastSave
                }, OnUseCloud,
                OnUseDevice);
        }

        private async void OnUseDevice()
        {
            // If the response is not OK, nothing else happens and the view has already been
            // answered.
            ApiResponse<GenericResponseStatus> response = await ServerApi.LinkSocialNetworkAsync(LinkSocialNetworkAction.SaveCurrent, this.network);
            if (response.IsOk)
            {
                FriendsExpired.Dispatch();
            }
        }

        private async void OnUseCloud()
        {
            ApiResponse<GenericResponseStatus> response = await ServerApi.LinkSocialNetworkAsync(LinkSocialNetworkAction.Restore, this.network);
            if (response.IsOk)
            {
                // The order matters: saving is blocked in the `Reloading` context first, then the
                // chosen model is stored as a snapshot, the session ends, and only then is the
                // restore dispatched.
                ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Reloading);
                SaveHolder.MakeSnapshot(new RemoteSaveData(conflictedSaveModel));
                Session.Logout();
                RestoreMyGym.Dispatch();
            }
        }
    }
}
