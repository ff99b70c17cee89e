/*
 * A Strange view that, on Start, dispatches GameSceneLoaded. When AddPresenters is called, it
 * instantiates the main-game prefab or the demo-level prefab under itself, choosing by
 * Game.IsInMainMode. The spawned instance is kept so that OnDestroy can destroy it along with this
 * object.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace BridgeBinder
{
    [DisallowMultipleComponent]
    public class PresenterSpawner : strange.extensions.mediation.impl.View
    {
        [EditorAssigned] [SerializeField] protected GameObject mainGamePrefab;
        [SerializeField] [EditorAssigned] protected GameObject demoLevelPrefab;

        [Inject]
        public GameSceneLoaded GameSceneLoaded { get; set; }
        
        [Inject]
        public Game Game { get; set; }
        
        private GameObject presentationInstance = null;
        
        protected override void Start()
        {
            base.Start();
            // Runs after base.Start, so the injected signal is in place before it is dispatched.
            GameSceneLoaded.Dispatch();
        }
        
        public void AddPresenters()
        {
            // The parent is this transform and worldPositionStays is false, so the prefab keeps
            // its own local placement relative to the spawner.
            presentationInstance = Instantiate(Game.IsInMainMode ? mainGamePrefab : demoLevelPrefab, transform, false);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if(presentationInstance != null)
            {
                Cleanup();
            }
        }

        private void Cleanup()
        {
            if(presentationInstance != null)
            {
                Destroy(presentationInstance);
                presentationInstance = null;
            }
        }
    }
}
