/*
 * Provides the base lifecycle for logic objects built by dependency injection. After injection,
 * Init hooks Deconstruct to run once when the game-mode context is removed. Prepare runs PreStart,
 * then Start, then announces the component through LogicComponentStartedSignal. The generic
 * subclass also binds a presenter between those steps and registers per-frame Update and
 * LateUpdate callbacks, which OnPresenterDestroyed later removes before CleanUp. Shared helpers
 * delay an action by one frame and turn a save schedule into a save request.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Serialization;
using strange.extensions.injector.api;
using UnityEngine;

namespace GalraLio.MyGym.Logic.FacadesBase
{
    public abstract class LogicComponent : ILogic
    {
        [Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }
        [Inject] public LogicComponentStartedSignal LogicComponentStartedSignal { get; set; }
        [Inject] public ICoroutineProvider Coroutiner { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public UserSpentSomething UserSpentSomething { get; set; }
        [Inject] public UserGainedSomething UserGainedSomething { get; set; }

        /// <summary>
        /// Runs the action on the next frame, because the coroutine yields null once before
        /// invoking it; a null action is ignored.
        /// </summary>
        public void DelayedInvoke(Action action)
        {
            Coroutiner.StartCoroutine(DelayedInvokeCoroutine(action));
        }

        [PostConstruct]
        public void Init()
        {
            // AddOnce means Deconstruct fires for the first removal only. The generic subclass
            // overrides Deconstruct with an empty body, so its CleanUp runs from
            // OnPresenterDestroyed instead.
            GameModeContextRemoved.AddOnce(Deconstruct);
        }

        static IEnumerator DelayedInvokeCoroutine(Action action)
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

        protected virtual void CleanUp() { }
        protected virtual void PreStart() { }
        protected virtual void Start() { }
        public virtual void OnGameStarted(global::Logic.FacadesBase.GameStartedData startedData) {}

        protected virtual void Deconstruct()
        {
            CleanUp();
        }
        
        /// <summary>
        /// Maps the schedule option onto the save signal; any value other than the two handled
        /// cases dispatches nothing.
        /// </summary>
        protected void ScheduleSave(ScheduledSaveType type = ScheduledSaveType.SaveOnThisFrame)
        {
            switch (type)
            {
                case ScheduledSaveType.SaveOnThisFrame:
                    SaveRequested.Dispatch(global::GalraLio.MyGym.Logic.Core.Saves.SaveType.OnThisFrame);
                    break;
                case ScheduledSaveType.SaveSoon:
                    SaveRequested.Dispatch(global::GalraLio.MyGym.Logic.Core.Saves.SaveType.Soon);
                    break;
            }
        }
    }

    public abstract class LogicComponent<TPresenter, TLogic> : LogicComponent, ILogic<TLogic, TPresenter>
        where TPresenter : class, IPresenter<TLogic, TPresenter>
        where TLogic : class, ILogic<TLogic, TPresenter>
    {
        [NotNull] protected TPresenter presenter;

        public void Prepare(TPresenter presenter)
        {
            this.presenter = presenter;
            PreStart();
            Subscribe(this.presenter);
            // Passes this object as TLogic; if the concrete class is not TLogic the cast yields
            // null and the presenter receives null.
            this.presenter.Subscribe(this as TLogic);
            Start();
            LogicComponentStartedSignal.Dispatch(this);
            Coroutiner.PerformOnUpdate(Update);
            Coroutiner.PerformOnLateUpdate(LateUpdate);
        }

        protected override void Deconstruct()
        {
        }

        /// <summary>
        /// Undoes Prepare: stops both frame callbacks and removes both subscriptions using the
        /// given presenter rather than the stored field, then runs CleanUp.
        /// </summary>
        public void OnPresenterDestroyed(TPresenter presenter)
        {
            Coroutiner.StopAction(Update);
            Coroutiner.StopAction(LateUpdate);
            Unsubscribe(presenter);
            presenter.Unsubscribe(this as TLogic);
            CleanUp();
        }

        protected virtual void Update()
        {
        }
        protected virtual void LateUpdate()
        {
        }
        protected virtual void Subscribe(TPresenter t) { }
        protected virtual void Unsubscribe(TPresenter t) { }
    }
}
