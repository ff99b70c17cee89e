/*
 * Tutorial sequence wanted only while the player is exactly level 2. It does not override Init.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Logic.PlayerProfile;

    public class SecondVisitorTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        public override bool IsNeeded
        {
            get
            {
                // Level 3 and above no longer qualify.
                return PlayerProfile.level == 2;
            }
        }

        public override string Id
        {
            get
            {
                return "SecondVisitorTutorialSequence";
            }
        }
    }
}
