/*
 * Opens a LinaModalHint window with the header, message and OK-button settings, then finishes the
 * step at once. Unlike ShowLinaHintStep, exiting does not hide the window.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.Tutorial;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// [PlayMaker actions]
    /// </summary>
    public class ShowLinaModalHintStep : TutorialStep
    {
        public string MessageLocId;
        public string HeaderLocId;
        public bool ShowOkButton;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        
        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();

            // The window receives localization ids rather than text; finishing right after
            // dispatch means the scenario does not wait for the window to close.
            WindowWithOptionsRequest.Dispatch(new LinaModalHint(), new LinaModalHintWindowOptions()
            {
                HeaderLocId = HeaderLocId,
                MessageLocId = MessageLocId,
                ShowOkButton = ShowOkButton
            });

            Finish();
        }
        
        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
