using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core
{
    /// <summary>
    /// Whether the game scene is still being built (Loading) or the game has started (Game).
    /// </summary>
    public enum GlobalState
    {
        Loading,
        Game
    }

    /// <summary>
    /// Where a demo level (a friend's gym) is loaded from.
    /// </summary>
    public enum DemoLevelSource
    {
        FromFile,
        FromResource
    }

    /// <summary>
    /// The object that lives across scene loads and holds the application-wide services: analytics,
    /// network controller, in-app store, the modal/splash/save-conflict views, and which game mode
    /// (own gym or a demo level) the game scene is built in. The services are set by whoever starts
    /// the application; the views are assigned in the inspector.
    /// </summary>
    public class PersistentCore : MonoBehaviour
    {
        public static PersistentCore instance { get; private set; }

        /// <summary>The application's game, set by the application context: the mode and the state are its own.</summary>
        public static Game game { private get; set; }

        public static GameMode gameMode => game != null ? game.Mode : GameMode.MainGame;

        public static DemoLevelSource demoLevelSource { get; private set; } = DemoLevelSource.FromFile;

        public static GlobalState globalState => game != null && game.HasStarted ? GlobalState.Game : GlobalState.Loading;

        private static bool reloadScheduled;

        [SerializeField] private ModalConfirmWindow modalConfirmWindowView;
        [SerializeField] private SplashScreenView splashScreenViewObject;
        [SerializeField] private SaveConflictView saveConflictViewObject;

        public IAnalytics Analytics { get; set; }

        public INetworkController networkController { get; set; }

        public IAPManager iapManager { get; set; }

        public IStoreUrlProvider storeUrlProvider { get; set; }

        public IModalConfirmWindow modalConfirmWindow => modalConfirmWindowView;

        public SplashScreenView splashScreenView => splashScreenViewObject;

        public SaveConflictView saveConflictView => saveConflictViewObject;

        /// <summary>Raised before the game scene is loaded again, with the mode it will be built in.</summary>
        public event Action<GameMode, DemoLevelSource> onWillRestartGame;

        /// <summary>Raised when a new save game has been written for the first time.</summary>
        public event Action onSaveGameCreated;

        /// <summary>Raised once the game scene has started; the flag tells a fresh install.</summary>
        public event Action<bool> onGameStarted;

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            if (reloadScheduled)
            {
                reloadScheduled = false;
                Reload();
            }
        }

        public void NotifySaveGameCreated()
        {
            onSaveGameCreated?.Invoke();
        }

        /// <summary>
        /// The game scene has started: the splash goes away, then onComplete runs.
        /// </summary>
        public void NotifyGameStarted(bool isFreshInstall, Action onComplete)
        {
            onGameStarted?.Invoke(isFreshInstall);
            if (splashScreenView != null)
            {
                splashScreenView.Hide(onComplete);
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        public void OpenApplicationMarketPage()
        {
            if (storeUrlProvider != null)
            {
                Application.OpenURL(storeUrlProvider.StoreUrl);
            }
        }

        /// <summary>
        /// Builds the game scene again on the next frame (the current mode is kept).
        /// </summary>
        public static void ScheduleFullReload()
        {
            reloadScheduled = true;
        }

        /// <summary>
        /// Builds the game scene again on the next frame in the given mode (own gym or a demo level).
        /// </summary>
        public static void ScheduleGameModeSwitching(GameMode mode, DemoLevelSource source)
        {
            game?.SwitchGameMode(mode);
            demoLevelSource = source;
            ScheduleFullReload();
        }

        /// <summary>
        /// Closes the application; criticalError tells analytics that it quits on an error.
        /// </summary>
        public static void Quit(bool criticalError)
        {
            instance?.Analytics?.GameEvent("Quit", "IsCriticalError", criticalError ? 1 : 0);
            Application.Quit();
        }

        private void Reload()
        {
            onWillRestartGame?.Invoke(gameMode, demoLevelSource);
            if (splashScreenView != null)
            {
                splashScreenView.Show(null, true);
            }
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
