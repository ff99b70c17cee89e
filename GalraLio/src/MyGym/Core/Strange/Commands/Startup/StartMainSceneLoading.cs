/*
 * Switches the game into its loading state and shows the splash progress bar from zero. It then
 * loads the "City1" scene additively, passing the operation's progress to the splash about every
 * 100 milliseconds until the load is done.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class StartMainSceneLoading : strange.extensions.command.impl.Command {
        #region Constructor
        public StartMainSceneLoading() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public ISplash Splash { get; set; }

        [Inject]
        public SwitchGameState SwitchGameState { get; set; }

        [Inject]
        public PerformingLoadingStep PerformingLoadingStep { get; set; }
        #endregion // Injections

        #region Api
        public async override void Execute() {
            this.PerformingLoadingStep.Dispatch( LoadingStep.LoadingScene );

            this.SwitchGameState.Dispatch( GameState.Loading );
            this.Splash.UpdateProgress( 0 );
            this.Splash.ShowProgress( true );

            AsyncOperation loadingOperation = SceneManager.LoadSceneAsync( "City1", LoadSceneMode.Additive );
            // Polls instead of awaiting the operation. The delay yields between checks so frames
            // keep running, and the last progress shown is the value read before isDone turned
            // true.
            while( !loadingOperation.isDone ) {
                this.Splash.UpdateProgress( loadingOperation.progress );

                await Task.Delay( 100 );
            }
        }
        #endregion // Api
    }
}
