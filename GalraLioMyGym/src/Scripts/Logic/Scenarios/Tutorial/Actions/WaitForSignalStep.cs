/*
 * Generic base steps that wait on a Strange signal with zero, one or two parameters. On state
 * entry the injected signal t gets OnSignal as a listener, and on exit it loses it, so subclasses
 * react only while their state is active. Each arity repeats this pattern with its own FinishEvent
 * field and abstract OnSignal. Subclasses decide whether a given signal raises FinishEvent.
 */
using HutongGames.PlayMaker;
using strange.extensions.signal.impl;
using JetBrains.Annotations;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public abstract class WaitForSignalStep<T> : TutorialStep where T : Signal
    {
        public FsmEvent FinishEvent;

        [Inject]
        public T t { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            // The listener is added after base.OnEnter, so Presenter is already set when a signal
            // arrives.
            t.AddListener(OnSignal);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Removing on exit stops signals fired in later states from reaching this step.
            t.RemoveListener(OnSignal);
        }

        protected abstract void OnSignal();
    }

    /// <summary>
    /// One-parameter form. WaitForGymSwitchStep, WaitForWindowCloseStep and WaitForWindowOpenStep
    /// derive from it.
    /// </summary>
    public abstract class WaitForSignalStep<T, K> : TutorialStep where T : Signal<K>
    {
        public FsmEvent FinishEvent;

        [Inject]
        public T t { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            t.AddListener(OnSignal);
        }

        public override void OnExit()
        {
            base.OnExit();
            t.RemoveListener(OnSignal);
        }

        protected abstract void OnSignal(K k);
    }

    /// <summary>
    /// Two-parameter form; OnSignal receives both signal values.
    /// </summary>
    public abstract class WaitForSignalStep<T, K, V> : TutorialStep where T : Signal<K, V>
    {
        public FsmEvent FinishEvent;

        [Inject]
        public T t { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            t.AddListener(OnSignal);
        }

        public override void OnExit()
        {
            base.OnExit();
            t.RemoveListener(OnSignal);
        }

        protected abstract void OnSignal(K k, V v);
    }
}
