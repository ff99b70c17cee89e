/*
 * Declares the expand tutorial, needed once the player is level 5 or above and the friends
 * tutorial is finished.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class ExpandTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }

        public override string Id => "TutorSquenceExpand";
        public override bool IsNeeded => PlayerProfile.level >= 5 && LogicTutorial.IsTutorialFinished<FriendsTutorialSequence>();
    }
}
