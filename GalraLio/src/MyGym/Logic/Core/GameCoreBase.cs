using System;
using System.Collections;
using System.Collections.Generic;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.CameraHelpers;

using UnityEngine;

namespace GalraLio.MyGym.Logic.Core
{
    /// <summary>
    /// Base implementation for game core. This object can be expected to always be present in game and always be initialized
    /// before workflow access, but beware that it's contructor cannot be relied on to construct all other facades, because
    /// it may not be initialized at the moment.
    /// There are some systems that only exist in mediated levels, and only certain facades (from core or level) can rely on
    /// existance of such systems (for mediation of other systems followed as a result of mediation of the first system).
    /// </summary>
    public abstract class GameCoreBase : strange.extensions.mediation.impl.View, IGameCore, IExerciseProvider, IEstateTypeProvider
    {
        [Inject]
        public IPersistentsProvider PersistentsProvider { get; set; }

        [Inject]
        public IPlayerProfileManager playerProfile { get; set; }

        [Inject]
        public IPersonManager personManager { get; set; }

        [Inject]
        public IEquipmentManager equipmentManager { get; set; }

        [Inject]
        public IRoomManager roomManager { get; set; }

        [Inject]
        public LogicJuiceBar juiceBar { get; set; }

        public virtual LogicSportShop sportShop { get; set; }
        public virtual SportAgency.Facade.LogicSportAgency sportAgency { get; set; }
        public virtual LogicSportsmen sportsmen { get; set; }
        public virtual LogicQuests quests { get; set; }
        public virtual SportLaneQuestLogic sportLaneQuest { get; set; }
        public virtual SportsmanTrainingLogic sportsmanTraining { get; set; }
        public virtual Shop.Facade.LogicShop shop { get; set; }
        public virtual Shop.Facade.LogicUltimateShop shopUltimate { get; set; }
        public virtual Trainers.Facade.LogicTrainers trainers { get; set; }
        public virtual LogicWheelOfFortune wheelOfFortune { get; set; }

        /// <summary>
        /// Contains informations about existance of projecting elements within the game, like exercises, estates, etc.
        /// </summary>
        public GameInfo gameInfo { get; private set; }

        public Statistics.StatisticsLogic statistics { get; protected set; }

        public abstract bool isSaveEnabled { get; }

        public IEstateTypeProvider estateTypeProvider => this;
        public IExerciseProvider exerciseProvider => this;
        
        public bool isGameStarted { get; protected set; }

        /// <summary>
        /// Is game in pause state (paused by mobile os, not by player)?
        /// </summary>
        public bool isGamePaused { get; protected set; }


        public event SaveGameCreatedEvent onSaveGameCreated;

        public event WillRestartGameEvent onWillRestartGame;

        public event GameStartedEvent onGameStarted;

        /// <summary>
        /// List of pending jobs held until Awake().
        /// </summary>
        protected List<IEnumerator> pendingJobs = new List<IEnumerator>(64);

        protected IGamePauseHandler[] pauseHandlers;

        // Save object
        protected Serialization.ISaver saveGame;

        protected DateTime pauseStartTime;

        public abstract void ChangeSaveGameBehaviour(Serialization.SaveGameBehaviour saveGameBehaviour);
        public abstract void ScheduleSave(Serialization.ScheduledSaveType scheduledSaveType);
        public abstract bool ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction);

        protected GameCoreBase()
        {
        }

        /// <summary>
        /// Pause handlers are taken from components on this object once, so handlers added later
        /// get no pause events.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            gameInfo = new GameInfo(this);

            pauseHandlers = GetComponents<IGamePauseHandler>();

            // Paired with the unsubscribe in OnDestroy so the persistent core holds no reference
            // to a destroyed core.
            PersistentCore.instance.onWillRestartGame += this.OnWillRestartGame;
        }

        public virtual void StartLoading()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            gameInfo = null;

            PersistentCore.instance.onWillRestartGame -= this.OnWillRestartGame;
        }

        /// <summary>
        /// Unfortunatelly OnDestroy() may not be called for some platforms in some circumstances, so
        /// we need to use this event too to save the game if needed... It is primarily used in editor to
        /// save game after shutting down play mode.
        /// </summary>
        protected void OnApplicationQuit()
        {
            Cleanup();
        }

        protected virtual void LateUpdate()
        {
            // Runs every frame but writes only when settings changed.
            Settings.TrySave();
        }

        protected void OnApplicationPause(bool pause)
        {
            // One timestamp is shared by all handlers and by the pause length, so they agree.
            DateTime actionTime = DateTime.UtcNow;

            if (pause)
            {
                if (isGamePaused)
                {
                    Debug.LogWarning("Pause event received while already in pause!");
                }
                else
                {
                    if (pauseHandlers != null)
                    {
                        for (int i = 0; i < pauseHandlers.Length; ++i)
                        {
                            pauseHandlers[i].OnPaused(actionTime);
                        }
                    }

                    isGamePaused = true;

                    this.pauseStartTime = actionTime;
                }
            }
            else
            {
                if (!isGamePaused)
                {
                    // This fires when a resume arrives without a matching pause; it is then
                    // ignored.
                    Debug.LogWarning("Unpause event received while already in pause!");
                }
                else
                {
                    // Example: a pause from 10:00:00 to 10:05:00 gives a delta of 5 minutes. A
                    // clock set backwards is clamped to zero.
                    TimeSpan pauseDeltaTime = actionTime - this.pauseStartTime;
                    if (pauseDeltaTime < TimeSpan.Zero)
                    {
                        Debug.LogWarningFormat("Time was gone backwards while game was on pause! Using zero delta. Pause start: {0}, pause end: {1}", this.pauseStartTime, actionTime);
                        pauseDeltaTime = TimeSpan.Zero;
                    }

                    // A long pause schedules a full reload instead of resuming, so handlers get no
                    // OnUnpaused call in that case.
                    if(pauseDeltaTime > DataTables.instance.balanceData.GameCore.reloadGamePauseTime)
                    {
                        PersistentCore.ScheduleFullReload();
                    }
                    else
                    {
                        if (pauseHandlers != null)
                        {
                            for (int i = 0; i < pauseHandlers.Length; ++i)
                            {
                                pauseHandlers[i].OnUnpaused(actionTime, pauseDeltaTime);
                            }
                        }
                    }

                    isGamePaused = false;
                }
            }
        }

        Exercise IExerciseProvider.GetExercise(int id)
        {
            Exercise sportExerciseSchema;
            return DataTables.instance.exercises.TryGetValue(id, out sportExerciseSchema) ? sportExerciseSchema : null;
        }

        EstateType IEstateTypeProvider.GetEstateType(int id)
        {
            EstateType result;
            return DataTables.instance.estateTypes.TryGetValue(id, out result) ? result : null;
        }

        /// <summary>
        /// Outside play mode the coroutine is dropped. Before the game starts it is queued and run
        /// by GameStartedJob.
        /// </summary>
        void IGameCore.StartCoroutine(IEnumerator coroutine)
        {
            if (Application.isPlaying)
            {
                if (isGameStarted)
                    StartCoroutine(coroutine);
                else
                    pendingJobs.Add(coroutine);
            }
        }

        void IGameCore.StopCoroutine(IEnumerator coroutine)
        {
            // A queued job is removed by reference, so it must be the same enumerator instance
            // that was passed in.
            if (isGameStarted)
                StopCoroutine(coroutine);
            else
                pendingJobs.Remove(coroutine);
        }

        /// <summary>
        /// This is not held until start; it runs right away in play mode.
        /// </summary>
        void IGameCore.DelayedInvoke(Action action, float delay)
        {
            if (Application.isPlaying)
            {
                StartCoroutine(DelayedInvokeCoroutine(action, delay));
            }
        }

        /// <summary>
        /// Notifies this instance that save game object has been created.
        /// </summary>
        protected void OnSaveGameCreated()
        {
            if (onSaveGameCreated != null)
            {
                onSaveGameCreated();
            }
        }

        /// <summary>
        /// The first yield puts the start one frame later, so mediators set up in Start have run
        /// before the pending jobs and events.
        /// </summary>
        protected IEnumerator GameStartedJob(bool isFreshInstall)
        {
            // Start items should always be called from start because some mediators could be initialized in 
            // another
            yield return null;

            try
            {
                // The started flag is set before the queue is flushed, so jobs added during the
                // flush start directly instead of being queued after Clear.
                isGameStarted = true;

                foreach (var job in pendingJobs)
                {
                    StartCoroutine(job);
                }

                pendingJobs.Clear();

                // Events should be invoked only after everything initialized, to avoid any null dereferences.
                if (onGameStarted != null)
                    onGameStarted(isFreshInstall);

                // Notify persistent core - game ACTUALLY started! :)
                PersistentCore.instance.NotifyGameStarted(isFreshInstall, () => {

                    // Late activation of camera controller... Since we don't want to start a camera 
                    // before all objects are mediated in.
                    if (CameraController.instance != null)
                    {
                        CameraController.instance.enabled = true;
                    }
                    else
                    {
                        Debug.LogError("No CameraController instance found at the start of game!");
                    }
                });
            }
            catch (Exception e)
            {
                // Any failure during startup is logged and not rethrown, so the coroutine ends
                // quietly.
                Debug.LogException(e);
            }
        }

        private IEnumerator DelayedInvokeCoroutine(Action action, float delay)
        {
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                // A zero or negative delay still waits one frame.
                yield return null;
            }

            if (action != null)
            {
                action();
            }
        }

        private void OnWillRestartGame(GameMode mode, DemoLevelSource demoLevelSource)
        {
            if (this.onWillRestartGame != null)
            {
                this.onWillRestartGame(mode, demoLevelSource);
            }

            // Subscribers hear about the restart before coroutines stop, so they can still act.
            Cleanup();
        }

        /// <summary>
        /// Prepares this instance for being destroyed.
        /// </summary>
        private void Cleanup()
        {
            // Runs on quit and on restart. Queued jobs are dropped and never start.
            StopAllCoroutines();

            pendingJobs.Clear();
        }
    }
}
