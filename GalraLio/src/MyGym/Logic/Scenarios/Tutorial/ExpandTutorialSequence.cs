/*
 * Tutorial sequence that is wanted only after the friends tutorial sequence has finished. The
 * player must also be at level 5 or higher. It does not override Init.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Tutorial;

    public class ExpandTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        
        #region Overrides of TutorialSequence

        public override string Id { get { return "TutorSquenceExpand"; } }

        public override bool IsNeeded
        {
            get
            {
                // Both checks must hold, so reaching level 5 alone does not start it while
                // FriendsTutorialSequence is unfinished.
                return PlayerProfile.level >= 5 && LogicTutorial.IsTutorialFinished<FriendsTutorialSequence>();
            }
        }

        #endregion
    }
}
