/*
 * Downloads the local and remote save models for the same client id. It stops if either save was
 * written by a newer build; otherwise it resolves the two into one save for SaveHolder. The
 * automatic conflict solver decides first. When both saves are corrupted a fresh InitialSaveData
 * is used, and when the solver cannot decide, the manual solver is awaited. Loading-step signals
 * are dispatched before and after the two downloads.
 */
using System;
using System.IO;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class ProcessSavesCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public ProcessSavesCommand() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public LocallySavedData LocalData { get; set; }

        [Inject]
        public SavePipeline SavePipeline { get; set; }

        [Inject]
        public IStoreOpener StoreOpener { get; set; }

        [Inject( "Offline" )]
        public ISaveIoWorker LocalWorker { get; set; }

        [Inject( "Online" )]
        public ISaveIoWorker RemoteWorker { get; set; }

        [Inject]
        public IAutoConflictSolver AutoConflictSolver { get; set; }

        [Inject]
        public IManualConflictSolver ManualConflictSolver { get; set; }

        [Inject]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }

        [Inject]
        public PerformingLoadingStep PerformingLoadingStep { get; set; }

        [Inject]
        public SaveHolder SaveHolder { get; set; }

        [Inject]
        public QuitFromApp QuitFromApp { get; set; }
        #endregion // Injections

        #region Api
        public async override void Execute() {
            this.PerformingLoadingStep.Dispatch( LoadingStep.Downloading );
            var clientId = this.LocalData.ClientId;
            // The local and remote loads run one after the other, not in parallel, because each is
            // awaited before the next starts.
            var localSave = new LocalSaveData( await this.SavePipeline.GetSaveModelAsync( this.LocalWorker, clientId ) );
            var remoteSave = new RemoteSaveData( await this.SavePipeline.GetSaveModelAsync( this.RemoteWorker, clientId ) );
            this.PerformingLoadingStep.Dispatch( LoadingStep.Downloaded );

            // When the client is outdated no save is set at all; the only way on is the modal that
            // opens the store and quits.
            if ( this.ClientIsOutdated( localSave, remoteSave ) ) {
                return;
            }

            var res = this.AutoConflictSolver.Solve( localSave, remoteSave );

            var status = res.Status;
            if( status == ConflictSolveStatus.BothCorrupted ) {
                Debug.LogError("Could not parse any save");
                this.SaveHolder.SetSave(new InitialSaveData());
                return;
            }

            if( status == ConflictSolveStatus.NotSolved ) {
                // The manual solver is asynchronous, so SaveHolder is set only after it returns
                // its choice.
                var manualRes = await this.ManualConflictSolver.Solve( localSave, remoteSave );
                this.SaveHolder.SetSave( manualRes );
            }
            else {
                this.SaveHolder.SetSave( res.Result );
            }
        }
        #endregion // Api

        #region Logic
        private bool ClientIsOutdated( LocalSaveData localSave, RemoteSaveData remoteSave ) {
            // The client counts as outdated when even one of the two saves comes from a newer
            // build.
            if ( !localSave.SaveCameFromNewerBuild && !remoteSave.SaveCameFromNewerBuild ) {
                return false;
            }

            this.ModalConfirmWindow.QueueModalConfirmMessage(
                Loc.Get( "SaveGameLoadingFailedHeader" ),
                Loc.Get( "StartupErrorOldClient" ),
                () => {
                    this.StoreOpener.OpenStore();
                    this.QuitFromApp.Dispatch( false );
                },
                Loc.Get( "UpdateGameButton" )
            );

            return true;
        }

        /// <summary>
        /// Calls to this method are compiled out unless the DEBUG symbol is defined. When kept, it
        /// writes the save model as JSON under the persistent data path.
        /// </summary>
        [System.Diagnostics.Conditional( "DEBUG" )]
        private void WriteLoadedSaveAsJson( SaveData result ) {
            File.WriteAllText( $"{Application.persistentDataPath}/savefile.loaded.json", this.SavePipeline.ToJson( result.Model ) );
        }
        #endregion // Logic
    }
}
