/*
 * Declares the friends tutorial, needed from player level 5 upward.
 */
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class FriendsTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }


        public override string Id => "TutorSequenceFriends";
        public override bool IsNeeded => PlayerProfile.level >= 5;
    }
}
