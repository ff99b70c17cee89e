/*
 * Decides when game state gets saved, and publishes each save through the SaveReady signal. Soon
 * and OnThisFrame requests only set a flag, which is consumed once per late update, so many
 * requests in one frame produce a single save. Immediate and transactional requests save at once.
 * A save is skipped in no-save mode, while any blocking context is registered, or before the game
 * has started. In those cases a transaction is still completed successfully. Listeners and the
 * late-update callback are registered in Init.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class SaveScheduler
    {
        /// <summary>
        /// The list starts out blocked by Initial, so no save happens until an enable arrives with
        /// that context. It is a list, not a set: a context that is disabled twice needs two
        /// enables, because Remove drops only one occurrence.
        /// </summary>
        private readonly List<SaveBlockingContext> saveBlockers = new List<SaveBlockingContext> {SaveBlockingContext.Initial};

        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public Game Game { get; set; }
        [Inject] public TransactionalSaveRequested TransactionalSaveRequested { get; set; }
        [Inject] public ICoroutineProvider Coroutiner { get; set; }
        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }
        [Inject] public SaveReady SaveReady { get; set; }
        [Inject] public ISaver Saver { get; set; }

        private bool frameSaveRequested;


        [PostConstruct]
        public void Init()
        {
            SaveRequested.AddListener(OnSaveRequested);
            TransactionalSaveRequested.AddListener(OnTransactionalSaveRequested);
            ChangeSaveBehaviour.AddListener(OnChangeSaveBehaviour);
            GameModeContextRemoved.AddListener(OnGameContextRemoved);

            Coroutiner.PerformOnLateUpdate(CheckForSave);
        }

        private void OnGameContextRemoved()
        {
            // Only these three listeners are unhooked; the SaveRequested listener and the
            // late-update callback stay registered.
            TransactionalSaveRequested?.RemoveListener(OnTransactionalSaveRequested);
            ChangeSaveBehaviour?.RemoveListener(OnChangeSaveBehaviour);
            GameModeContextRemoved?.RemoveListener(OnGameContextRemoved);
        }

        private void OnTransactionalSaveRequested(Transaction transaction)
        {
            PerformSave(transaction);
        }

        private void OnChangeSaveBehaviour(SaveBehaviour saveBehaviour, SaveBlockingContext context)
        {
            if (saveBehaviour == SaveBehaviour.SaveDisabled)
            {
                saveBlockers.Add(context);
            }

            if (saveBehaviour == SaveBehaviour.SaveEnabled)
            {
                if (!saveBlockers.Contains(context))
                {
                    // The error is only logged; Remove then does nothing for an absent context.
                    Debug.LogError($"trying to remove {context} blocking context when it wasn't blocking!");
                }

                saveBlockers.Remove(context);
            }
        }

        private void CheckForSave()
        {
            if (!frameSaveRequested)
            {
                return;
            }

            // The flag is cleared before saving, so a request made during the save schedules
            // another save on a later check.
            frameSaveRequested = false;

            PerformSave();
        }

        private void PerformSave(Transaction transaction = null)
        {
            if (LocalDebugData.NoSaveMode)
            {
                // The transaction is completed even though nothing was saved, so whoever waits on
                // it can continue.
                transaction?.CompleteSuccessfuly();
                return;
            }

            if (saveBlockers.Any() || !Game.HasStarted)
            {
                transaction?.CompleteSuccessfuly();
                return;
            }

            // Saves without a transaction get a fresh Transaction, so SaveReady always receives a
            // non-null one.
            SaveReady.Dispatch(Saver.CreateSave(), transaction ?? new Transaction());
        }


        private void OnSaveRequested(SaveType saveType)
        {
            // Soon and OnThisFrame behave the same way: both wait for the next late-update check.
            if (saveType == SaveType.Soon)
            {
                frameSaveRequested = true;
                return;
            }


            if (saveType == SaveType.OnThisFrame)
            {
                frameSaveRequested = true;
                return;
            }

            // Any other SaveType value is ignored.
            if (saveType == SaveType.Immediate)
            {
                PerformSave();
            }
        }
    }
}
