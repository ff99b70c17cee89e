/*
 * Turns save-request signals into saves: Immediate requests save at once, UponFrameEnd and Soon
 * requests set a flag that CheckForSave consumes on late update, and transactional requests save
 * with the caller's transaction. PerformSave skips the save while any blocking context is
 * registered, the game hasn't started, or CoreDebugHacks.NoSaveMode is set. Otherwise it
 * dispatches SaveCreated on an initial save, then SaveReady with the new save.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using UnityEngine;
using Transaction = GalraLio.MyGym.Logic.Shop.Facade.Transaction;

namespace GalraLio.MyGym.Logic.Core.Saves
{
  public class SaveScheduler
  {
    /// <summary>
    /// Starts with SaveBlockingContext.Initial, so saving stays blocked until a SaveEnabled change
    /// removes that context.
    /// </summary>
    private readonly List<SaveBlockingContext> saveBlockers = new List<SaveBlockingContext> { SaveBlockingContext.Initial };

    /// <summary>
    /// Indicates there should be a save this frame still
    /// </summary>
    private bool frameSaveRequested = false;

    [Inject]
    public SaveRequested SaveRequested { get; set; }

    [Inject]
    public Game Game { get; set; }

    [Inject]
    public TransactionalSaveRequested TransactionalSaveRequested { get; set; }

    [Inject]
    public ICoroutineProvider Coroutiner { get; set; }

    [Inject]
    public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

    [Inject]
    public GameModeContextRemoved GameModeContextRemoved { get; set; }

    [Inject]
    public SaveReady SaveReady { get; set; }

    [Inject]
    public ISaver Saver { get; set; }

    [Inject]
    public SaveCreated SaveCreated { get; set; }

    [PostConstruct]
    public void Init()
    {
      this.SaveRequested.AddListener(this.OnSaveRequested);
      this.TransactionalSaveRequested.AddListener(this.OnTransactionalSaveRequested);
      this.ChangeSaveBehaviour.AddListener(this.OnChangeSaveBehaviour);
      this.GameModeContextRemoved.AddListener(this.OnGameContextRemoved);
      // CheckForSave runs on every late update, so several deferred requests in one frame produce
      // a single save.
      this.Coroutiner.PerformOnLateUpdate(this.CheckForSave);
    }

    private void OnGameContextRemoved()
    {
      // The null-conditional calls tolerate signals that were never injected.
      this.TransactionalSaveRequested?.RemoveListener(this.OnTransactionalSaveRequested);
      this.ChangeSaveBehaviour?.RemoveListener(this.OnChangeSaveBehaviour);
      this.GameModeContextRemoved?.RemoveListener(this.OnGameContextRemoved);
    }

    private void OnTransactionalSaveRequested(Logic.Shop.Facade.Transaction transaction)
    {
      this.PerformSave(transaction);
    }

    private void OnChangeSaveBehaviour(SaveBehaviour saveBehaviour, SaveBlockingContext context)
    {
      // A list, not a set: disabling twice with one context adds it twice, and one SaveEnabled
      // removes only one copy, so saves stay blocked.
      if(saveBehaviour == SaveBehaviour.SaveDisabled)
        this.saveBlockers.Add(context);

      if (saveBehaviour == SaveBehaviour.SaveEnabled)
      {
        // Logs the error, but the Remove below still runs and simply finds nothing.
        if(!this.saveBlockers.Contains(context))
          Debug.LogError($"trying to remove {context} blocking context when it wasn't blocking!");
        this.saveBlockers.Remove(context);
      }
    }

    private void CheckForSave()
    {
      if (!this.frameSaveRequested)
        return;

      // Cleared before saving, so a request raised during the save stays set for the next check.
      this.frameSaveRequested = false;
      this.PerformSave();
    }

    private void PerformSave(Logic.Shop.Facade.Transaction transaction = null)
    {
      if (CoreDebugHacks.NoSaveMode)
      { 
        // A skipped save still completes the transaction as successful.
        transaction?.CompleteSuccessfuly();
        return;
      }

      if (this.saveBlockers.Any() || !this.Game.HasStarted)
      {
        transaction?.CompleteSuccessfuly();
        return;
      }
      
      if(this.Game.IsInitialSave)
        this.SaveCreated.Dispatch();
      
      // Non-transactional saves get a fresh Transaction, so SaveReady always receives one.
      this.SaveReady.Dispatch(this.Saver.CreateSave(), transaction ?? new Transaction());
    }

    private void OnSaveRequested(SaveType saveType)
    {
      // Any other SaveType value is ignored.
      if (saveType == SaveType.UponFrameEnd || saveType == SaveType.Soon)
      {
        this.frameSaveRequested = true;
        return;
      }

      if (saveType == SaveType.Immediate)
      {
        this.PerformSave();
        return;
      }
    }
  }
}
