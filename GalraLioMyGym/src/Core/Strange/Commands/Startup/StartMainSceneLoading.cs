/*
 * Starts loading the City1 scene additively and reports its progress to the splash screen every
 * 100 ms. Execute never calls Retain, so the command is not held open while the loading loop runs
 * after the first await.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using strange.extensions.command.impl;

    public class StartMainSceneLoading : Command
    {
        [Inject]
        public ISplash Splash { get; set; }

        [Inject]
        public SwitchGameState SwitchGameState { get; set; }

        [Inject]
        public PerformingLoadingStep PerformingLoadingStep { get; set; }

        public override async void Execute()
        {
            PerformingLoadingStep.Dispatch(LoadingStep.LoadingScene);
            SwitchGameState.Dispatch(GameState.Loading);
            Splash.UpdateProgress(0f);
            Splash.ShowProgress(true);
            // Additive mode keeps the current scene loaded alongside City1.
            var op = SceneManager.LoadSceneAsync("City1", LoadSceneMode.Additive);
            while (!op.isDone)
            {
                Splash.UpdateProgress(op.progress);
                await Task.Delay(100);
            }
        }
    }
}
