/*
 * Picks the camera transition named "Cam3" by overriding cameraTransitionName.
 */
namespace GalraLio.MyGym.Logic.Quests.Tutorial.CutScenes {

	public class CarCutScene : BaseCutScene {

		protected override string cameraTransitionName
		{
			get { return "Cam3"; }
		}
	}
}
