/*
 * Loads this client's local and remote saves at startup, reconciles them and hands one result to
 * SaveHolder, or halts the launch behind a modal. The two downloads run one after the other, with
 * loading steps dispatched around them. If the client is outdated, or both saves are corrupted, a
 * dialog is shown and no save is set. If both are empty, a fresh InitialSaveData is used. An
 * unresolved conflict waits for the player's manual choice; otherwise the auto solver's result is
 * taken.
 */
using System.Diagnostics;
using System.IO;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using ModalType = GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class ProcessSavesCommand : Command
    {
	    [Inject] public LocallySavedData LocalData { get; set; }

        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject] public IStoreOpener StoreOpener { get; set; }
        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject("Online")] public ISaveIoWorker RemoteWorker { get; set; }
        [Inject] public IAutoConflictSolver AutoConflictSolver { get; set; }
        [Inject] public IManualConflictSolver ManualConflictSolver { get; set; }
        [Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public QuitFromApp QuitFromApp { get; set; }
        [Inject] public ContactSupportRequest ContactSupportRequest { get; set; }
        [Inject] public Logic.DebugSettings DebugSettings { get; set; }

        public override async void Execute()
        {
            PerformingLoadingStep.Dispatch(LoadingStep.Downloading);

            string clientId = LocalData.ClientId;
            var localSave = new LocalSaveData(await SavePipeline.GetSaveModelAsync(LocalWorker, clientId));
            var remoteSave = new RemoteSaveData(await SavePipeline.GetSaveModelAsync(RemoteWorker, clientId));

            PerformingLoadingStep.Dispatch(LoadingStep.Downloaded);

            // Checked before any conflict solving; on true no save is set, so startup waits on the
            // update dialog.
            if (ClientIsOutdated(localSave, remoteSave))
            {
                return;
            }

            var autoSolveResult = AutoConflictSolver.Solve(localSave, remoteSave);
            var status = autoSolveResult.Status;
            if (status == ConflictSolveStatus.BothEmpty)
            {
                SaveHolder.SetSave(new InitialSaveData());
                return;
            }

            if (status == ConflictSolveStatus.BothCorrupted)
            {
                PerformingLoadingStep.Dispatch(LoadingStep.Error);
                ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get("SaveGameLoadingFailedHeader"), Loc.Get("StartupErrorSaveParsinfError"),
                    () => ContactSupportRequest.Dispatch(SupportRequest.SaveLoadingFailed), Loc.Get("idSupport"));
                // Retained without release and with no save set, so the launch stays halted behind
                // the support dialog.
                Retain();
                return;
            }

            if (status == ConflictSolveStatus.NotSolved)
            {
                // Awaits until the player picks one of the two saves, and only that choice reaches
                // SaveHolder.
                var chosen = await ManualConflictSolver.Solve(localSave, remoteSave);
                SaveHolder.SetSave(chosen);
                return;
            }

            SaveHolder.SetSave(autoSolveResult.Result);
        }

        /// <summary>
        /// Returns false when neither save comes from a newer build. With the debug UseLocalSave
        /// flag, a newer remote save is ignored as long as the local one is not newer: an older
        /// local save with a newer remote one gives false. Otherwise it queues a dialog whose
        /// button opens the store and dispatches quit with false, and returns true.
        /// </summary>
        bool ClientIsOutdated(LocalSaveData localSave, RemoteSaveData remoteSave)
        {
            if (!localSave.SaveCameFromNewerBuild && !remoteSave.SaveCameFromNewerBuild)
            {
                return false;
            }

            if (DebugSettings.Data.UseLocalSave && !localSave.SaveCameFromNewerBuild)
            {
                return false;
            }
            
            ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get("SaveGameLoadingFailedHeader"), Loc.Get("StartupErrorOldClient"),
                () =>
                {
                    StoreOpener.OpenStore();
                    QuitFromApp.Dispatch(false);
                }, Loc.Get("UpdateGameButton"));
            return true;
        }

        /// <summary>
        /// Calls to this method, argument evaluation included, are removed from builds without the
        /// DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        void WriteLoadedSaveAsJson(Logic.Core.Saves.Data.SaveData result)
        {
            File.WriteAllText($"{UnityEngine.Application.persistentDataPath}/savefile.loaded.json",
                SavePipeline.ToJson(result.Result));
        }
    }
}
