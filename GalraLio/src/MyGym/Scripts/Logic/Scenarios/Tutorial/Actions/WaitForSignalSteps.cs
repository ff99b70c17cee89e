/*
 * Tutorial steps that wait for a Strange signal or for a UI condition. The generic bases subscribe
 * to the injected signal on enter and unsubscribe on exit. Subclasses decide in OnSignal when to
 * fire FinishEvent on the FSM. A separate step instead polls every frame until the club leaves
 * editing mode.
 */
using HutongGames.PlayMaker;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// Base for signals without arguments; subclasses implement OnSignal.
    /// </summary>
    public abstract class WaitForSignalStep<T> : TutorialStep where T : Signal
    {
        public FsmEvent FinishEvent;

        [Inject]
        public T t { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            // The listener exists only while the state is active. OnExit removes it, so signals
            // raised in other states are not handled.
            t.AddListener(OnSignal);
        }

        public override void OnExit()
        {
            base.OnExit();
            t.RemoveListener(OnSignal);
        }

        protected abstract void OnSignal();
    }

    /// <summary>
    /// Same pattern for signals that carry one argument of type K.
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

    public class WaitForWindowOpenStep : WaitForSignalStep<Core.Strange.Signals.WindowOpened, WindowTypes>
    {
        public WindowTypes window;

        protected override void OnSignal(WindowTypes type)
        {
            // Only the configured window fires FinishEvent; other windows opening are ignored.
            if(type == window) Fsm.Event(FinishEvent);
        }
    }

    public class WaitForWindowCloseStep : WaitForSignalStep<Core.Strange.Signals.WindowClosed, WindowTypes>
    {
        public WindowTypes window;

        protected override void OnSignal(WindowTypes type)
        {
            // Only closing the configured window fires FinishEvent.
            if(type == window) Fsm.Event(FinishEvent);
        }
    }

    public class WaitTillClubEditCompleteStep : TutorialStep
    {
        /// <summary>
        /// Polls each update instead of using a signal. Finish runs on the first frame the club is
        /// not in editing mode, which can be the very first frame.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            if (!Presenter.IsClubInEditingMode())
            {
                Finish();
            }
        }
    }
}
