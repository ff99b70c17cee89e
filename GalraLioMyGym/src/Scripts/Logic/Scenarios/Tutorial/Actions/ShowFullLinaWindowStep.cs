/*
 * Tutorial step that dispatches a window request for a Welcome window. Its full window options are
 * built from the step's inspector fields. It finishes right after dispatching, without waiting for
 * the window to open or close.
 */
using GalraLio.MyGym.Core.Strange.PlayMaker;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.Windows.Tutorial;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowFullLinaWindowStep : TutorialStep
    {
        public string MessageLocId;
        public bool IsWelcomeWindow;
        public bool ShowCloseButton;
        public bool ShowBackground;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            // MessageLocId is passed as TextLocId, and the three flags pass through unchanged. To
            // wait for the window to close, a later WaitForWindowCloseStep is needed.
            WindowWithOptionsRequest.Dispatch(new Welcome(),
                                              new FullLinaWindowOptions
                                              {
                                                  IsWelcomeWindow = IsWelcomeWindow,
                                                  TextLocId = MessageLocId,
                                                  ShowCloseButton = ShowCloseButton,
                                                  ShowBackground = ShowBackground
                                              });
            
            
            Finish();
        }
    }
}
