/*
 * Declares a tutorial sequence that overrides only IsNeeded and Id, with no Init of its own, so it
 * depends solely on the injected player profile.
 */
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    /// <summary>
    /// Tutorial that runs only at player level 2, exactly.
    /// </summary>
    public class SecondVisitorTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        /// <summary>
        /// Level 3 or higher fails this check.
        /// </summary>
        public override bool IsNeeded => PlayerProfile.level == 2;
        public override string Id => "SecondVisitorTutorialSequence";
    }
}
