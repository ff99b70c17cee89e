using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.FixedSizeRoom
{
    /// <summary>
    /// Allows to customize a given game object for each room unlock state: e.g. switch off a room exntding part when it is unlocked
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Rooms/Fixed Size Room/Fixed Size Unlock Toggle")]
    public class FixedSizeUnlockToggle : UnlockToggleBase
    {
        /// <summary>
        /// Only two states exist here: locked before the first unlock and unlocked after it.
        /// </summary>
        [SerializeField]
        protected Mode lockedMode;
        
        [SerializeField]
        protected Mode unlockedMode;

        // Materials replacement data is store in room, because we can have the same expand level in different rooms
        public void SetToggleState(bool unlocked, bool active, string inactiveMaterialReplacementPolicyName, MaterialsReplacementPolicy materialsReplacementPolicy = null)
        {
			// unlocked comes from the room as expandLevel > 0.
			var mode = unlocked ? unlockedMode : lockedMode;
			SetMode(mode, active, inactiveMaterialReplacementPolicyName, materialsReplacementPolicy);
        }
    }
}
