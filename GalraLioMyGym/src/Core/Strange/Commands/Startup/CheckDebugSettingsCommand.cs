/*
 * Switches the game into read-only mode for a chosen remote profile when DebugSettings names a
 * client id or a profile id. It rebinds the save conflict solver to RemoteOnlyConflictSolver and
 * then sets the local client id. The id is used directly when given, or obtained from the server
 * for a profile id alone, with the command retained across that await.
 */
using System.Diagnostics;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Commands.Dbg;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using strange.extensions.injector.api;
using Debug = GalraLio.Debug;

// ReSharper disable once CheckNamespace
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class CheckDebugSettingsCommand : DebugCommand
    {
        [Inject] public DebugSettings DebugSettings { get; set; }
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public LocallySavedData LocallySavedData { get; set; }
        [Inject] public IServerApi ServerApi { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }

        private string adminKey;

        protected override async void DebugAction()
        {
            var debug = DebugSettings.Data;
            // When both ids are empty, no debug profile is requested and nothing changes.
            if (string.IsNullOrEmpty(debug.ClientId) && string.IsNullOrEmpty(debug.ProfileId)) return;

            Debug.LogWarning($"Readonly mode activated, cid: {debug.ClientId}, pid: {debug.ProfileId}");
            Game.SwitchToReadOnly();

            // Unbinding first lets the new binding replace the old one, so later injections of
            // IAutoConflictSolver get RemoteOnlyConflictSolver.
            Binder.Unbind<MyGym.Logic.Core.Saves.Conflicts.IAutoConflictSolver>();
            Binder.Bind<MyGym.Logic.Core.Saves.Conflicts.IAutoConflictSolver>()
                .To<RemoteOnlyConflictSolver>();

            // A client id takes precedence over a profile id, so with both set no server call is
            // made.
            if(!string.IsNullOrEmpty(debug.ClientId)) LocallySavedData.InitWithClientId(debug.ClientId);
            else
            {
                // Retain keeps the command alive across the await, and both paths below end in
                // Release.
                Retain();
                var response = await ServerApi.GetCidAsync(debug.ProfileId, adminKey);
                if (!response.IsOk)
                {
                    Debug.LogError($"Error while converting Pid to Cid");
                    // On failure the command is released and the client id is not set.
                    Release();
                    return;
                }

                Debug.LogWarning($"Setting cid to {response.Result.cid}");
                LocallySavedData.InitWithClientId(response.Result.cid);
                Release();
            }
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the DEBUG symbol is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void InitAdminKey()
        {
            adminKey = "<ADMIN_KEY>";
        }
    }
}
