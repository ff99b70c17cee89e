/*
 * Lets the player choose between the device save and the cloud save. Solve awaits a task tied to
 * the conflict view, which shows each save's level, experience, ratio within the level and time
 * since its last save. The task completes when one of the view's two callbacks runs.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves.Data;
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
            var localMeta = local.Result.Meta();
            var remoteMeta = remote.Result.Meta();
            var tcs = new TaskCompletionSource<SaveData>();
            var expLevels = new ExperienceLevels(DataTables.instance.experienceLevels);
            // The first callback resolves with the remote (cloud) save and the second with the
            // local (device) one, the same order ShowSocialConflict takes OnUseCloud and
            // OnUseDevice.
            ConflictView.Show(new ConflictViewData
            {
                DeviceLevel = localMeta.Level,
                DeviceExp = localMeta.Exp.ToString(),
                DeviceExpRatio = expLevels.GetExpRatio(localMeta.Exp, localMeta.Level),
                DeviceDateAgo = DateTime.UtcNow - localMeta.LastSave,
                CloudLevel = remoteMeta.Level,
                CloudExp = remoteMeta.Exp.ToString(),
                CloudExpRatio = expLevels.GetExpRatio(remoteMeta.Exp, remoteMeta.Level),
                CloudDateAgo = DateTime.UtcNow - remoteMeta.LastSave
            }, () => tcs.SetResult(remote), () => tcs.SetResult(local));
            // The task stays pending until the player picks; nothing here times it out.
            return tcs.Task;
        }
    }
}
