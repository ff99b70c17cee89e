/*
 * Shared tutorial flag for whether the LinaGym tutorial is needed; Reset sets it to false.
 */
namespace GalraLio.MyGym.Logic.Tutorial
{
    public class TutorialSharedState
    {
        public bool LinaGymTutorialNeeded { get; set; }

        public void Reset()
        {
            LinaGymTutorialNeeded = false;
        }
    }
}
