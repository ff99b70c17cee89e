/*
 * Base class for logic facades, combining injected Strange signals and a coroutine provider with
 * lazy access to the scene's GameCoreBase. After injection, Init links Deconstruct to the game
 * mode context removal once, so CleanUp runs when that context goes away. Prepare runs PreStart,
 * then Start, then dispatches LogicComponentStartedSignal with this component.
 */
using System;
using UnityEngine;

using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;

using System.Collections;
using GalraLio.MyGym.Logic.Quests.Tutorial;

namespace GalraLio.MyGym.Logic.FacadesBase
{
	
	public abstract class LogicComponent : ILogic
	{	
        private IGameCore _gameCore;
        [Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }
        [Inject] public LogicComponentStartedSignal LogicComponentStartedSignal { get; set; }
		[Inject] public ICoroutineProvider Coroutiner { get; set; }
		public IPlayerProfileManager playerProfile => gameCore.playerProfile;
		public GameInfo gameInfo => gameCore.gameInfo;
		public LogicSportsmen sportsmen => gameCore.sportsmen;
		protected IGameCore gameCore => GetGameCore();
		public bool isAnyTutorialRunning => gameCore.quests.tutorial.isRunning;

		protected LogicComponent()
		{
			
		}

		public void DelayedInvoke( Action action )
		{
			Coroutiner.StartCoroutine(DelayedInvokeCoroutine(action));
		}

		public bool IsTutorialRunning<T>() where T : TutorSequenceBase
		{
			return gameCore.quests.tutorial.IsTutorialRunning<T>();
		}

		/// <summary>
		/// Finds the GameCoreBase in the scene on first use and caches it; a null result is not
		/// cached, so later accesses search again.
		/// </summary>
		private IGameCore GetGameCore()
        {
            if (_gameCore != null)
            {
                return _gameCore;
            }

            _gameCore = UnityEngine.Object.FindObjectOfType<GameCoreBase>();
            return _gameCore;
		}

        [PostConstruct]
        public void Init()
        {
            GameModeContextRemoved.AddOnce(Deconstruct);
        }

		/// <summary>
		/// Waits one frame before running the action; a null action is skipped.
		/// </summary>
		private IEnumerator DelayedInvokeCoroutine(Action action)
		{
			yield return null;
			action?.Invoke();
		}
		
		public virtual void Prepare()
		{
			PreStart();
			Start();
			LogicComponentStartedSignal.Dispatch(this);
		}
		
		protected virtual void CleanUp()
		{
		}

		protected virtual void PreStart()
		{

		}

		protected virtual void Start()
        {
            
        }

        protected virtual void Deconstruct()
        {
			CleanUp();
		}

        /// <summary>
        /// Forwards to the game core, saving on this frame unless another ScheduledSaveType is
        /// passed.
        /// </summary>
        protected void ScheduleSave(ScheduledSaveType type = ScheduledSaveType.SaveOnThisFrame)
        {
            gameCore.ScheduleSave(type);
        }
	}
}
