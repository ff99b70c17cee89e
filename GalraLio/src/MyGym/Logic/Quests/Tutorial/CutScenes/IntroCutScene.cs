namespace GalraLio.MyGym.Logic.Quests.Tutorial.CutScenes {
    
	/// <summary>
	/// Cut scene that uses the camera transition named "Camera".
	/// </summary>
	public class IntroCutScene : BaseCutScene {
		
		protected override string cameraTransitionName
		{
			get { return "Camera"; }
		}
	}
}
