/*
 * Shows the idle-trainer reward window once there is a reward and nothing else is in the way.
 * Execute exits when RewardCoins is null; otherwise it retains the command. Each attempt waits 0.3
 * s, then checks for a running tutorial and then for an open window. Either case subscribes a
 * one-shot handler that starts a new attempt when it ends. Only ShowWindow dispatches the window
 * request and releases the command, so the command stays alive through any number of retries.
 */
using DG.Tweening;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Signals.Tutorial;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Trainers.Idle.Logic;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Trainers.Idle.Commands
{
  public sealed class TryShowIdleTrainerWindowCommand : strange.extensions.command.impl.Command
  {
    [Inject]
    public LogicIdleTrainer LogicIdleTrainer { private get; set; }

    [Inject]
    public WindowRequestSignal WindowRequest { private get; set; }
    [Inject]
    public LogicTutorial           LogicTutorial      { private get; set; }
    [Inject]
    public OnTutorialFinished      OnTutorialFinished { private get; set; }
    private WindowManager                             WindowManager => GUIRoot.instance.windows;

    public override void Execute() {
      if (LogicIdleTrainer.RewardCoins == null)
        return;

      Retain();
      TryShowWindow();
    }

    private void TryShowWindow() {
      var seq = DOTween.Sequence();
      // An empty sequence with only a delay serves as a 0.3 s timer, and OnComplete runs when it
      // elapses.
      seq.SetDelay(0.3f);
      seq.OnComplete(WaitAndTryShowWindow);
    }

    private void WaitAndTryShowWindow() {
      if (LogicTutorial.IsAnyTutorialRunning) {
        OnTutorialFinished.AddListener(OnTutorialEnd);

        return;
      }

      if (WindowManager.CurrentWindow != null) {
        WindowManager.OnWindowCloseEvent += OnWindowClosed;
      } else {
        ShowWindow();
      }
    }

    private void OnWindowClosed(WindowType type) {
      WindowManager.OnWindowCloseEvent -= OnWindowClosed;
      TryShowWindow();
    }

    private void OnTutorialEnd() {
      OnTutorialFinished.RemoveListener(OnTutorialEnd);
      TryShowWindow();
    }

    private void ShowWindow() {
      WindowRequest.Dispatch(new IdleTrainerWindowType());
      Release();
    }
  }
}
