/*
 * Room view that grows in steps, with partRoots[i] holding the geometry added by expand level i +
 * 1. Awake gathers every LinearExpandToggle under the room. SetActiveState and SetNewSize push the
 * expand level and activation to each toggle before refreshing the base active-room toggles.
 * SetNewSize first moves the expand overhead icons to the icon attachment of the part for the new
 * level. TransitionToUnlockedRoom aims the camera at that part's unlock_look child when one
 * exists. StartExpand transitions directly for the first unlock and calls RequestUnlock for later
 * levels.
 */
using System.Collections.Generic;
using GalraLio.MyGym.CustomAssets;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.LinearExpandRoom
{
    [DisallowMultipleComponent, RequireComponent(typeof(RoomConductor))]
    [AddComponentMenu("Kingdom/View/Rooms/Linear Expand Room/Linear Expand Room View")]
    public class LinearExpandRoomView : RoomView
    {
        /// <summary>
        /// Indexed by expandLevel - 1. Level 0 uses the room transform itself, and a level past the
        /// end of the array has no part root.
        /// </summary>
        [Header("Room parts settings"), SerializeField]
        protected Transform[] partRoots;
        
        [SerializeField]
        protected MaterialsReplacementPolicy expandTogglesMaterialsReplacementPolicy;
        
        [SerializeField]
        protected string expandToggleInactivePolicyName;

        private static readonly string unlockLookObjectName = "unlock_look";
        private static readonly string homeLookObjectName = "home_look";

        public override Vector3 HomeFocusPosition
        {
            get
            {
                // A direct child named home_look overrides the focus point; otherwise the room
                // position is used.
                var homeLook = transform.Find(homeLookObjectName);
                return homeLook != null ? homeLook.transform.position : transform.position;
            }
        }

        private LinearExpandToggle[] linearExpandToggles;

        protected void Awake()
        {
            base.Awake();
            // Passing true includes inactive children, so toggles hidden by an earlier level's
            // mode can still be switched back on.
            linearExpandToggles = GetComponentsInChildren<LinearExpandToggle>(true);
        }

        public override void SetActiveState(bool state)
        {
            base.SetActiveState(state);
            UpdateExpandToggles();
            UpdateActiveRoomToggles(IsActivated);
            // Icon position tracking is enabled only while the room is active or still at level 0.
            // UpdateExpandOverheadIconsPosition applies the same rule.
            if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
            {
                expandOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
            }

            if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
            {
                expandPendingOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
            }
        }

        /// <summary>
        /// The expandLevel parameter shadows the field. The icons receive the new value explicitly,
        /// while UpdateExpandToggles and UpdateActiveRoomToggles read the field.
        /// </summary>
        public override void SetNewSize(int expandLevel, RoomCoordinates newSize,
            List<RoomBlock> unlockedBlocks, bool animate)
        {
            // Update the expand overhead icons position according to the current number of expands
            UpdateExpandOverheadIconsPosition(expandLevel);
            
            // Update the room size and the conductor
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
            UpdateExpandToggles();

            // Update part activity according to the new data and activeState
            UpdateActiveRoomToggles(IsActivated);
        }

		public override void TransitionToUnlockedRoom()
		{
            // Picks the part for the current level. Level 0 uses the room transform, level 2 uses
            // partRoots[1], and a level beyond partRoots gives null, which falls through to the
            // base transition.
            var partRoot = expandLevel > 0
                ? (expandLevel - 1 < partRoots.Length ? partRoots[expandLevel - 1] : null)
                : transform;
            
            if (partRoot != null)
            {
                var unlockLook = partRoot.Find(unlockLookObjectName);
                if (unlockLook != null)
                {
                    // When the part has an unlock_look child, the camera moves there and the base
                    // transition is skipped.
                    TransitionCameraTo(unlockLook.position, null);
                    return;
                }
            }
            base.TransitionToUnlockedRoom();        
		}

        public override void StartExpand()
        {
            // Available, pending and complete states all start the expand; any other state does
            // nothing.
            switch (expandAvailabilityState)
            {
                case ExpandAvailabilityState.ExpandAvailable:
                case ExpandAvailabilityState.ExpandPending:
                case ExpandAvailabilityState.ExpandComplete:
                {
                    // If initial room unlock, there's no need showing request dialog
                    if (expandLevel == 0)
                    {
                        StartTransitionToRoom();
                    }
                    else
                    {
                        RequestUnlock();
                    }

                    break;
                }
            }
        }

        private void UpdateExpandOverheadIconsPosition(int expandLevel)
        {
            // Nothing is moved unless at least one of the two icons has been instantiated.
            if ((expandOverheadIcon != null && expandOverheadIcon.instance != null) ||
                (expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null))
            {
                // Uses the same level-to-part mapping as TransitionToUnlockedRoom, but with the
                // incoming level, not the field.
                var targetPartRoot = expandLevel > 0
                    ? (expandLevel - 1 < partRoots.Length ? partRoots[expandLevel - 1] : null)
                    : transform;

                if (targetPartRoot != null)
                {
                    var attachment = targetPartRoot.Find(iconAttachmentObjectName);
                    if (attachment != null)
                    {
                        if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
                        {
                            // A new provider bound to the part's attachment replaces the previous
                            // one, so the icon follows the part of the new level.
                            expandOverheadIcon.icon.worldPositionProvider =
                                new DynamicWorldPositionProvider(attachment, true);
                            expandOverheadIcon.icon.worldPositionProvider.enabled =
                                IsActivated || expandLevel == 0;
                        }

                        if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
                        {
                            expandPendingOverheadIcon.icon.worldPositionProvider =
                                new DynamicWorldPositionProvider(attachment, true);
                            expandPendingOverheadIcon.icon.worldPositionProvider.enabled =
                                IsActivated || expandLevel == 0;
                        }

                        // Returning here skips the disabling below, which only applies when no
                        // attachment was found.
                        return;
                    }
                }

                // With no part root or attachment for this level, tracking is switched off for
                // both icons instead of staying on the previous part.
                if (expandOverheadIcon != null && expandOverheadIcon.icon != null &&
                    expandOverheadIcon.icon.worldPositionProvider != null)
                    expandOverheadIcon.icon.worldPositionProvider.enabled = false;
                if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null &&
                    expandPendingOverheadIcon.icon.worldPositionProvider != null)
                    expandPendingOverheadIcon.icon.worldPositionProvider.enabled = false;
            }
        }

        private void UpdateExpandToggles()
        {
            if (linearExpandToggles != null)
            {
                foreach (var toggle in linearExpandToggles)
                {
                    // Each toggle picks the mode for this level, and reuses the last mode in its
                    // list for any level past the end of the list.
                    toggle.SetToggleState(expandLevel, IsActivated, expandToggleInactivePolicyName, expandTogglesMaterialsReplacementPolicy);
                }
            }
        }
    }
}
