/*
 * Defines two instant steps. HideHudStep suspends every HUD element and ShowHudStep unsuspends
 * them; neither undoes its change on exit.
 */
namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    public class HideHudStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Presenter.gui.hud.SuspendAll(true);
            Finish();
        }
    }

    public class ShowHudStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Presenter.gui.hud.SuspendAll(false);
            Finish();
        }
    }
}
