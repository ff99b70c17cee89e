using JetBrains.Annotations;

namespace GalraLio.MyGym.Core.Strange {
    /// <summary>
    /// Root of the loader scene. Holds the application context (GameContext.Global), which lives
    /// across scenes: the start-up chain, the services shared with the game scene and the splash.
    /// </summary>
    public class GlobalRoot : CoroutinerContextView {

        [UsedImplicitly]
        public void Awake() {
            // Bindings exist before any Start runs; the chain is launched from Start.
            context = new GlobalContext(this);
        }

        [UsedImplicitly]
        public void Start() {
            // Every object of the loader scene (splash, overlay) is awake by now.
            context.Launch();
        }
    }
}
