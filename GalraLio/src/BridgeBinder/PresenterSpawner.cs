/*
 * Scene view that dispatches GameSceneLoaded when it starts, and on AddPresenters instantiates the
 * main-game or demo-level prefab as its child; OnDestroy destroys that instance with it.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace BridgeBinder
{
    using strange.extensions.mediation.impl;

    [DisallowMultipleComponent]
    public class PresenterSpawner : View
    {
        [EditorAssigned, SerializeField] protected GameObject mainGamePrefab;
        [EditorAssigned, SerializeField] protected GameObject demoLevelPrefab;

        private GameObject presentationInstance;
        
        [Inject]
        public GameSceneLoaded GameSceneLoaded {get;set;}

        [Inject]
        public Game Game { get; set; }

        protected override void Start()
        {
            // base.Start runs first because it registers the view with its StrangeIoC context,
            // which injects GameSceneLoaded before it is dispatched.
            base.Start();
            
            GameSceneLoaded.Dispatch();
        }

        public void AddPresenters()
        {
            // Game.IsInMainMode is read at call time, and worldPositionStays false keeps the
            // prefab's local layout under this transform. Each call creates a new instance and
            // keeps only the latest in presentationInstance.
            presentationInstance = Instantiate(Game.IsInMainMode ? mainGamePrefab : demoLevelPrefab, transform, false);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (presentationInstance != null)
            {
                Cleanup();
            }
        }
        
        private void Cleanup()
        {
            if (presentationInstance != null)
            {
                Destroy(presentationInstance);
                presentationInstance = null;
            }
        }
    }
}
