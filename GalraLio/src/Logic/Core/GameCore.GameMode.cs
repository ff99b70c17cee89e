/*
 * Demo-mode core that loads a save from the friend save path but never writes one. Awake gathers
 * every IPersistent component on the GameObject into a SaveGame, and Start loads it. Only a
 * Success or Skipped load starts the game. Every save operation is a no-op, and isSaveEnabled is
 * false.
 */
using Core;
using UnityEngine;

namespace Logic.Core
{
    [AddComponentMenu("Kingdom/Logic/Core/Game Core Demo")]
    public class GameCoreDemo: GameCoreBase
    {
        /// <summary>
        /// base.Awake runs first so that the instance and the managers are set before the SaveGame
        /// is built around this core.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            Serialization.IPersistent[] persistents = GetComponents<Serialization.IPersistent>();
            saveGame= new Serialization.SaveGame(FileSystem.ResourcePaths.Persistent.saveGameFriendFullPath, persistents, this);
        }

        protected void Start()
        {
            base.Start();
            UnityEngine.Debug.LogFormat("App persistent data path is: '{0}'", Application.persistentDataPath);

            Serialization.SaveGame.LoadResult result= LoadSaveGame();
            // On Success or Skipped, isGameStarted is already true when the job runs. On Failed,
            // GameStartedJob is not started here.
            if(result == Serialization.SaveGame.LoadResult.Skipped || result == Serialization.SaveGame.LoadResult.Success)
            {
                StartCoroutine(GameStartedJob(false));
            }
        }
        protected void LateUpdate()
        {
            base.LateUpdate();
        }


        /// <summary>
        /// Tells callers that this core does not save.
        /// </summary>
        public override bool isSaveEnabled
        {
            get { return false; }
        }

        public override void ChangeSaveGameBehaviour(Serialization.SaveGameBehaviour saveGameBehaviour)
        {
            // noop. PersistentCore manages saving for us
        }

        public override void ScheduleSave(Serialization.ScheduledSaveType scheduledSaveType)
        {
            // noop. PersistentCore manages saving for us
        }

        /// <summary>
        /// Returns false without calling performAction or rollbackAction.
        /// </summary>
        public override bool ImmediateSaveTransaction(bool onlyIfSaveQueued, System.Func<bool> performAction, System.Action rollbackAction)
        {
            // noop. PersistentCore manages saving for us
            return false;
        }

        /// <summary>
        /// Logs each outcome and returns the SaveGame result unchanged. Success and Skipped also
        /// mark the game as started here, one frame before GameStartedJob runs the pending jobs.
        /// </summary>
        private Serialization.SaveGame.LoadResult LoadSaveGame()
        {
            if(saveGame != null)
            {
                // The first argument is true only when the demo level comes from a resource rather
                // than from a file.
                var result= saveGame.Load(global::Core.PersistentCore.demoLevelSource == DemoLevelSource.FromResource, true);
                switch(result)
                {
                case Serialization.SaveGame.LoadResult.Success:
                    UnityEngine.Debug.Log("Demo mode Savegame loading OK.");
                    isGameStarted = true;
                    break;
                // isGameStarted stays false, so queued coroutines keep waiting. The failure is
                // sent to analytics along with the level source, and confirming the modal
                // schedules a switch to the main game loading from file.
                case Serialization.SaveGame.LoadResult.Failed:
                    UnityEngine.Debug.LogError("Demo mode Savegame loading Failed!");
                    global::Core.PersistentCore.instance.analytics.GameEvent("DemoMode SaveGame Load Failed", "Source", global::Core.PersistentCore.demoLevelSource.ToString());
                    global::Core.PersistentCore.instance.QueueModalConfirmMessage(
                        Data.Loc.Get("SaveGameLoadingFailedHeader"),
                        Data.Loc.Get("SaveGameLoadingFailedMessage"),
                        ()=>global::Core.PersistentCore.ScheduleGameModeSwitching(GameMode.MainGame, DemoLevelSource.FromFile),
                        Data.Loc.Get("idReturn"));
                    break;
                case Serialization.SaveGame.LoadResult.Skipped:
                    UnityEngine.Debug.Log("Demo mode Savegame loading skipped.");
                    isGameStarted = true;
                    break;
                }
                return result;
            }
            // With no SaveGame the result is Failed, so Start does not start the game and no failure
            // modal is shown.
            return Serialization.SaveGame.LoadResult.Failed;
        }
    }
}
