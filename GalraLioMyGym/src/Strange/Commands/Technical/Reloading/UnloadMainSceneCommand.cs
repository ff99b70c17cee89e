/*
 * Tears down the main scene for a reload. It signals the Reloading state, drops the resource
 * cache, deactivates the scene's root objects and cancels all LeanTween tweens. It then unloads
 * the scene named in AppSettings and stays retained until the unload finishes.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class UnloadMainSceneCommand : Command
    {
        [Inject] public SwitchGameState SwitchGameState { get; set; }
        [Inject] public AppSettings AppSettings { get; set; }
        [Inject] public IResourcesProvider ResourcesProvider { get; set; }

        public override async void Execute()
        {
            SwitchGameState.Dispatch(GameState.Reloading);
            Retain();
            ResourcesProvider.DropCache();
            DisableMainSceneRootObjects();
            // Cancelling before the unload keeps no tween running against objects of the scene
            // being removed.
            LeanTween.cancelAll();
            var unloadOperation = SceneManager.UnloadSceneAsync(AppSettings.Data.MainSceneName);
            // A null operation skips the await, and the command is released at once.
            if (unloadOperation != null)
                await unloadOperation;
            Release();
        }

        private void DisableMainSceneRootObjects()
        {
            Scene scene = SceneManager.GetSceneByName(AppSettings.Data.MainSceneName);
            // Only a valid, loaded scene has root objects to disable; otherwise nothing happens.
            if (scene.IsValid() && scene.isLoaded)
            {
                var objects = scene.GetRootGameObjects();
                if (objects != null)
                    foreach (var rootObject in objects)
                    {
                        rootObject.SetActive(false);
                    }
            }
        }
    }
}
