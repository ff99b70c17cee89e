/*
 * Shows a localized tutorial hint, either as the presenter's overlay text or as a LinaHint window.
 * It finishes immediately, so the scenario continues while the hint stays up. On exit it hides the
 * hint the same way it was shown, unless DoNotHideOnExit is set.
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
    public class ShowLinaHintStep : TutorialStep
    {
        public string MessageLocId;
        public bool RightAlignment;
        public bool DoNotHideOnExit;
        public bool Overlay;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        
        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();

            if (Overlay)
            {
                // The second argument is the inverse of RightAlignment, while the window path
                // receives RightAlignment unchanged.
                Presenter.ShowTextHintMessage(Loc.Get(MessageLocId), !RightAlignment);
            }
            else
            {
                WindowWithOptionsRequest.Dispatch(new LinaHint(), new LinaHintWindowOptions()
                {
                    LocId = MessageLocId,
                    RightAlignment = RightAlignment
                });
            }

            Finish();
        }
        
        public override void OnExit()
        {
            base.OnExit();

            if (!DoNotHideOnExit)
            {
                // Overlay must not change between enter and exit, since it also chooses how the
                // hint is hidden.
                if (Overlay)
                {
                    Presenter.gui.tutorialMsg.HideTextHint();
                }
                else
                {
                    WindowHideRequest.Dispatch();
                }
            }
        }
    }
}
