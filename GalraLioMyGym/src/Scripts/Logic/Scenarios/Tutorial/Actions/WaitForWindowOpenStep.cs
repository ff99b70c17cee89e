/*
 * Tutorial step that listens for WindowOpened while active. It sends FinishEvent only when the
 * opened window matches the configured window.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForWindowOpenStep : WaitForSignalStep<WindowOpened, WindowType>
    {
        public PlayMakerWindowType window;
        protected override void OnSignal(WindowType k)
        {
            // Other windows opening are ignored and the step keeps waiting.
            if(window.Is(k))
            {
                Fsm.Event(FinishEvent);
            }
        }
    }
}
