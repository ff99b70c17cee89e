/*
 * Tutorial sequence for friends, wanted from player level 5 upward. ExpandTutorialSequence waits
 * for this one to be finished before it becomes wanted.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Logic.PlayerProfile;

    public class FriendsTutorialSequence : TutorialSequence
    {
        #region Overrides of TutorialSequence

        public override string Id { get { return "TutorSequenceFriends"; } }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        public override bool IsNeeded
        {
            get { return PlayerProfile.level >= 5; }
        }

        #endregion
    }
}
