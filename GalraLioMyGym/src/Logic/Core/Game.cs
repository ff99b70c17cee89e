/*
 * Tracks global game state, game mode and application pause. Init runs after injection and
 * subscribes to the state, pause and reload signals. State changes are counted and tagged in
 * Crashlytics. SwitchGameMode derives a LoadReason from the old and new modes. When the app
 * resumes from a pause longer than the balance threshold while in Game, it sets LoadReason to
 * Pause and dispatches a full reload in main mode, or a gym reload otherwise.
 */
using Fabric;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using UnityEngine;
using Debug = GalraLio.Debug;
using Time = GalraLio.Time;
using Crashlytics = Fabric.Crashlytics.Crashlytics;

namespace GalraLio.MyGym.Logic.Core
{
	[UsedImplicitly]
	public class Game
	{
		/// <summary>
		/// Last state seen from SwitchGameState; it holds the enum default until the first switch
		/// arrives.
		/// </summary>
		private GameState state;
		/// <summary>
		/// Realtime second when the current pause began, or when Game state was entered during a
		/// pause.
		/// </summary>
		private float pauseStartTime;

		#region PARAMETERS
		
		[UsedImplicitly, Inject]
		public SwitchGameState SwitchGameState { get; set; }

		[UsedImplicitly, Inject]
		public ReloadGym ReloadGym { private get; set; }

		[UsedImplicitly, Inject]
		public ReloadGameCompletely ReloadGameCompletely { private get; set; }

		[UsedImplicitly, Inject]
		public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

		#endregion

		#region INIT

		[UsedImplicitly]
		[PostConstruct]
		public void Init()
		{
			SwitchGameState.AddListener(OnGameStateChanged);
			
			ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);
			ReloadGym.AddListener(OnReloadGym);
			ReloadGameCompletely.AddListener(OnReloadGym);
		}

		#endregion

		#region GET/SET

		public bool IsReadOnly { get; private set; }

		public int GameStateGameCount { get; private set; }

		public bool HasStarted
		{
			get { return state == GameState.Game; }
		}

		public GameMode Mode { get; set; } = GameMode.MainGame;

		public LoadReason LoadReason { get; private set; } = LoadReason.General;

		public bool IsInMainMode
		{
			get
			{
				return Mode == GameMode.MainGame;
			}
		}

		public bool IsInDemoMode
		{
			get
			{
				return Mode == GameMode.DemoLevel;
			}
		}

		public bool IsGamePaused { get; protected set; }

		public bool NoReloadAfterPause { get; set; }

		public bool IsFirstSession { get; set; }

		#endregion

		#region ACTIONS

		public void SwitchToReadOnly()
		{
			IsReadOnly = true;
		}

		private void OnGameStateChanged(GameState gameState)
		{
			if (state != gameState)
			{
				if (gameState == GameState.Game)
					GameStateGameCount++;
					
				state = gameState;

				Crashlytics.SetKeyValue("GlobalState", gameState.ToString());

				// Entering Game mid-pause restarts the pause clock, so only time spent paused
				// inside Game counts toward the reload threshold.
				if (state == GameState.Game && IsGamePaused)
					pauseStartTime = Time.realtimeSinceStartup;
			}
		}

		public void SwitchGameMode(GameMode gameMode)
		{
			// Computed before Mode is overwritten, because it needs the old mode.
			LoadReason = GetLoadReasonWithGameMode(Mode, gameMode);

			Mode = gameMode;

			Crashlytics.SetKeyValue("GameMode", gameMode.ToString());
		}

		/// <summary>
		/// DemoLevel→MainGame gives AfterFriend, any switch to DemoLevel gives Friend, and every
		/// other switch (e.g. MainGame→MainGame) gives General.
		/// </summary>
		private LoadReason GetLoadReasonWithGameMode(GameMode currentGameMode, GameMode newGameMode)
		{
			switch (newGameMode)
			{
				case GameMode.MainGame:
					if (currentGameMode == GameMode.DemoLevel)
						return LoadReason.AfterFriend;
					break;
				case GameMode.DemoLevel:
					return LoadReason.Friend;
			}
			return LoadReason.General;
		}

		private void OnReloadGym()
		{
			LoadReason = LoadReason.General;
		}

		private void OnApplicationPausedSignal(bool pause)
		{
			var time = Time.realtimeSinceStartup;

			if (pause)
			{
				// A duplicate pause event is ignored so that the first pause start time is kept.
				if (IsGamePaused)
				{
					Debug.LogWarning("Pause event received while already in pause!");
					return;
				}

				IsGamePaused = true;
				pauseStartTime = time;
			}
			else
			{
				if (!IsGamePaused)
				{
					Debug.LogWarning("Unpause event received while already in pause!");
					return;
				}

				if (state == GameState.Game && !NoReloadAfterPause)
				{
					float delta = time - pauseStartTime;
					
					// A backwards clock is treated as zero time paused.
					if (delta < 0)
					{
						Debug.LogWarning("Time was gone backwards while game was on pause! Using zero delta. " +
						                 $"Pause start: {pauseStartTime}, pause end: {time}");
						delta = 0;
					}

					// Example: with a 300-second threshold, a 301-second pause reloads, while a
					// pause of exactly 300 seconds does not.
					if (delta > DataTables.instance.balanceData.GameCore.reloadGamePauseTime.TotalSeconds)
					{
						LoadReason = LoadReason.Pause;
						if (IsInMainMode)
						{
							ReloadGameCompletely.Dispatch();
						}
						else
						{
							ReloadGym.Dispatch();
						}
					}
				}

				IsGamePaused = false;
			}
		}

		#endregion
	}
}
