/*
 * True only when the player has reached the minimum level, the timeline is between event start and
 * hard end, and a TreeView exists in the scene.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Modules.Xmas.Tree;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Santa
{
    public class SantaAppearanceCondition
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public XmasConfig Config { get; set; }

        /// <summary>
        /// Recomputed on every read.
        /// </summary>
        public bool IsTrue => PlayerProfile.level >= Config.MinLevelToParticipate &&
                              Timeline.ItsTimeToShowXmasTreeAndSanta &&
                              Object.FindObjectOfType<TreeView>() != null;
    }
}
