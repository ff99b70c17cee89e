/*
 * Prepares for a reload by switching the game state to Reloading. It then deactivates the main
 * scene's root objects, cancels all LeanTween tweens, and unloads that scene by its configured
 * name. The command stays retained until the unload finishes.
 */
using AsyncTools;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class UnloadMainSceneCommand : Command
    {
        [Inject]
        public SwitchGameState SwitchGameState { get; set; }
        
        [Inject]
        public AppSettings AppSettings { get; set; }

        public override async void Execute()
        {
            SwitchGameState.Dispatch(GameState.Reloading);
            Retain();
            // Root objects are deactivated and tweens cancelled before the asynchronous unload
            // begins, so their components stop updating while it runs.
            DisableMainSceneRootObjects();
            LeanTween.cancelAll();

            await SceneManager.UnloadSceneAsync(AppSettings.Data.MainSceneName);
            Release();
        }

        private void DisableMainSceneRootObjects()
        {
            Scene scene = SceneManager.GetSceneByName(AppSettings.Data.MainSceneName);
            // When the main scene is invalid or not loaded, the method returns without changing
            // anything.
            if (!scene.IsValid() || !scene.isLoaded)
            {
                return;
            }

            var objects = scene.GetRootGameObjects();
            if (objects == null)
            {
                return;
            }

            foreach (var root in objects)
            {
                root.SetActive(false);
            }
        }
    }
}
