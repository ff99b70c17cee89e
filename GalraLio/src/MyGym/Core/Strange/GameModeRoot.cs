using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Strange {
    public class GameModeRoot : CoroutinerContextView {

        /// <summary>
        /// Set by the context after Awake, so it is available by OnDestroy.
        /// </summary>
        [Inject]
        public GameModeContextRemoved GameModeContextRemoved { set; get; }

        /// <summary>
        /// Starts the game-scene sequence bound in GameModeContext.
        /// </summary>
        [Inject]
        public GameSceneStartedSignal GameSceneStartedSignal { set; get; }
        #region MonoBehaviour events
        
        [UsedImplicitly]
        public void Awake() {
 
            // The context is created in Awake so bindings exist before any Start runs.
            context = new GameModeContext(this);
            context.Start();
        }

        [UsedImplicitly]
        public void Start() {
            // Every object of the scene is awake (and its views registered) by now.
            GameSceneStartedSignal.Dispatch();
        }
        #endregion
        
        protected override void OnDestroy() {
            // Dispatched before base teardown while the context and its bindings are still alive.
            GameModeContextRemoved.Dispatch();
            base.OnDestroy();
        }
    }
}
