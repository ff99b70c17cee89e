/*
 * Holds global game status: the current game state, the game mode, read-only mode, pause status
 * and whether the first save has happened. `Init` runs after injection and subscribes to the
 * state, pause and save-created signals. State and mode changes are also written to Crashlytics
 * keys. When the app resumes while the state is `Game`, it measures how long the pause lasted. If
 * that is longer than the configured `reloadGamePauseTime`, it dispatches `ReloadGameCompletely`.
 */
using Fabric.Crashlytics;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core
{
    public class Game
    {
        private GameState state;

		private float pauseStartTime;

        public Game() { }

        [Inject]
        public SwitchGameState SwitchGameState { get; set; }

        [Inject]
        public ReloadGameCompletely ReloadGameCompletely { get; set; }

        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        [Inject]
        public SaveCreated SaveCreated { get; set; }

        public bool IsReadOnly { get; private set; }

        public GameMode Mode { get; set; } = GameMode.MainGame;

        public int GameStateGameCount { get; private set; }

        public bool HasStarted => state == GameState.Game;

        public bool IsInMainMode => Mode == GameMode.MainGame;

        public bool IsInitialSave { get; set; }

        public bool IsGamePaused { get; protected set; }

        public bool NoReloadAfterPause { get; set; }

        public void SwitchToReadOnly()
        {
            IsReadOnly = true;
        }

        [PostConstruct]
        public void Init()
        {
            SwitchGameState.AddListener(OnGameStateChanged);
            ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);
            SaveCreated.AddListener(OnSaveCreated);
            // Stays true until the first `SaveCreated` signal arrives.
            IsInitialSave = true;
        }

        private void OnSaveCreated()
        {
            IsInitialSave = false;
        }

        private void OnGameStateChanged(GameState gameState)
        {
            // Repeated notifications of the same state are ignored, so the counter only grows on
            // entry into `Game`: the sequence Menu, Game, Game, Menu, Game counts 2.
            if (state != gameState)
            {
                if (gameState == GameState.Game)
                    GameStateGameCount++;

                state = gameState;
                Crashlytics.SetKeyValue("GlobalState", gameState.ToString());

                // If the app is already paused when `Game` starts, the pause clock restarts now.
                // The later reload check then measures only the time spent paused inside `Game`.
                if (state == GameState.Game && IsGamePaused)
                {
                    pauseStartTime = Time.realtimeSinceStartup;
                }
            }
        }

        public void SwitchGameMode(GameMode gameMode)
        {
            Mode = gameMode;
            Crashlytics.SetKeyValue("GameMode", gameMode.ToString());
        }

        private void OnApplicationPausedSignal(bool pause)
        {
            // The time is read once, so the pause start and the pause end use the same clock
            // source.
            float time = Time.realtimeSinceStartup;

            // Android is calling these events completely randomly, which results in sequential pause/unpause messages without any actual change
            // This double-check fixes it
            if (pause)
            {
                // A second pause keeps the first `pauseStartTime`, so the measured duration is not
                // shortened.
                if (IsGamePaused)
                {
                    Debug.LogWarning("Pause event received while already in pause!");
                }
                else
                {
                    IsGamePaused = true;
                    pauseStartTime = time;
                }
            }
            else
            {
                if (!IsGamePaused)
                {
                    Debug.LogWarning("Unpause event received while already in pause!");
                }
                else
                {
					// The reload check runs only in `Game` state and when `NoReloadAfterPause` is
					// false. In every other case the pause flag is still cleared below.
					if (state == GameState.Game && !NoReloadAfterPause) 
					{
						float pauseTime = time - pauseStartTime;
						// `realtimeSinceStartup` can go backwards across a suspend; a negative
						// delta is clamped to zero so it can never trigger a reload.
						if (pauseTime < 0)
						{
							Debug.LogWarning($"Time was gone backwards while game was on pause! Using zero delta. Pause start: {pauseStartTime}, pause end: {time}");
							pauseTime = 0;
						}

						// Strictly greater: with a 300-second limit, a 300 s pause keeps the game
						// and a 301 s pause reloads it.
						if (pauseTime > DataTables.instance.balanceData.GameCore.reloadGamePauseTime.TotalSeconds)
						{
							ReloadGameCompletely.Dispatch();
						}
					}

                    IsGamePaused = false;
                }
            }
        }
    }
}
