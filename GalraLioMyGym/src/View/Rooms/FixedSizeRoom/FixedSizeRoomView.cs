/*
 * Room view for rooms whose size stays fixed on expansion. It gathers every child
 * FixedSizeUnlockToggle once in Awake, including inactive ones. After the base view updates in
 * SetActiveState or SetNewSize, each toggle gets unlocked = expandLevel > 0 plus the current
 * activation, and then the base active-room toggles are refreshed. StartExpand handles only the
 * first unlock, going straight to the room transition.
 */
using System.Collections.Generic;
using GalraLio.MyGym.CustomAssets;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.FixedSizeRoom
{
    /// <summary>
    /// Manages parts visibility (as a room has the same size when expanded, but we have extra blocks in it and need to toggle their visibility)
    /// </summary>
    [DisallowMultipleComponent, RequireComponent(typeof(RoomConductor))]
    [AddComponentMenu("Kingdom/View/Rooms/Fixed Size Room/Fixed Size Room View")]
    public class FixedSizeRoomView : RoomView
    {
        private static readonly string homeLookObjectName = "home_look";

        [SerializeField]
        protected MaterialsReplacementPolicy unlockTogglesMaterialsReplacementPolicy;
        
        [SerializeField]
        protected string unlockToggleInactivePolicyName;
        
        public override Vector3 HomeFocusPosition
        {
            get
            {
                // A direct child named home_look overrides the camera focus; without one, the
                // room's own position is used.
                var homeLook = transform.Find(homeLookObjectName);
                return homeLook != null ? homeLook.transform.position : transform.position;
            }
        }

        private FixedSizeUnlockToggle[] fixedSizeUnlockToggles;
        
        protected void Awake()
        {
            base.Awake();
            // Passing true includes inactive children, so toggles hidden by an earlier AlwaysHide
            // mode are still found and can be shown again.
            fixedSizeUnlockToggles = GetComponentsInChildren<FixedSizeUnlockToggle>(true);
        }

        public override void SetActiveState(bool state)
        {
            base.SetActiveState(state);
            UpdateUnlockToggles();
            UpdateActiveRoomToggles(IsActivated);
        }
        
        public override void SetNewSize(int expandLevel, RoomCoordinates newSize,
            List<RoomBlock> unlockedBlocks, bool animate)
        {
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
            UpdateUnlockToggles();
            UpdateActiveRoomToggles(IsActivated);
        }

        public override void StartExpand()
        {
            // Only ExpandAvailable at level 0 does anything here; every other state, and any
            // higher level, is ignored.
            switch (expandAvailabilityState)
            {
                case ExpandAvailabilityState.ExpandAvailable:
                {
                    // If initial room unlock, there's no need showing request dialog
                    if (expandLevel == 0)
                    {
                        StartTransitionToRoom();
                    }
                    break;
                }
            }
        }

        private void UpdateUnlockToggles()
        {
            if (fixedSizeUnlockToggles != null)
            {
                foreach (var toggle in fixedSizeUnlockToggles)
                {
                    // Each toggle compares the request with its cached mode and activity, so
                    // repeating this on every state change does nothing when neither changed.
                    toggle.SetToggleState(expandLevel > 0, IsActivated, unlockToggleInactivePolicyName, unlockTogglesMaterialsReplacementPolicy);
                }
            }
        }
    }
}
