/*
 * Holds one tutorial flag, which Reset returns to false.
 */
namespace GalraLio.MyGym.Logic.Tutorial
{
	public class TutorialSharedState
	{
		public bool LinaGymTutorialNeeded { get; set; } = false;
		
		public void Reset()
		{
			LinaGymTutorialNeeded = false;
		}
	}
}
