/*
 * A cutscene that, when it ends, moves the game camera to its child transform named Camera.
 */
namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
    public class IntroCutScene : CutScene
    {
        protected override string CameraTransitionName => "Camera";
        protected override bool SetTransformOnEnd => true;
    }
}
