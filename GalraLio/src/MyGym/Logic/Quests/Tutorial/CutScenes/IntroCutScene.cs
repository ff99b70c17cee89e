namespace GalraLio.MyGym.Logic.Quests.Tutorial.CutScenes {
    
	/// <summary>
	/// This property is not an override, so code reading the base member does not see "Camera".
	/// </summary>
	public class IntroCutScene : BaseCutScene {
		
		protected string cameraTransitionName
		{
			get { return "Camera"; }
		}
	}
}
