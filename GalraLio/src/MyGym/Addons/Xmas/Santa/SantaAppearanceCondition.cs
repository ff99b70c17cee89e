/*
 * Santa appears only when three things hold: the player has reached the configured minimum level,
 * the timeline is in the tree-and-Santa window, and a TreeView exists in the loaded scene.
 */
using GalraLio.MyGym.Addons.Xmas.Tree;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.Addons.Xmas.Santa
{
    public class SantaAppearanceCondition
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public XmasTimeline Timeline { get; set; }

        [Inject] public XmasConfig Config { get; set; }

        /// <summary>
        /// FindObjectOfType scans the scene on each read of IsTrue, so reading it twice costs two
        /// scans.
        /// </summary>
        public bool IsTrue => PlayerProfile.level >= Config.MinLevelToParticipate && Timeline.ItsTimeToShowXmasTreeAndSanta &&
                          Object.FindObjectOfType<TreeView>() != null;
    }
}
