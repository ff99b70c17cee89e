/*
 * Cut scene whose Cam3 child sets the game camera's transform at its end.
 */
namespace GalraLio.MyGym.Logic.Tutorial.CutScenes {
    public class CarCutScene : CutScene {
        protected override string CameraTransitionName => "Cam3";
        protected override bool SetTransformOnEnd => true;
    }
}
