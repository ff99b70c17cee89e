using JetBrains.Annotations;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.LinearExpandRoom
{
    /// <summary>
    /// Allows to customize a given game object for each room expand state: e.g. switch off a wall covering one of the spaces or set up a new level look
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Rooms/Linear Expand Room/Linear Expand Toggle")]
    public class LinearExpandToggle : UnlockToggleBase
    {
        [SerializeField, ReorderableList]
        protected Mode[] expandLevelsModes;

        // Materials replacement data is store in room, because we can have the same expand level in different rooms
        public void SetToggleState(int expandLevel, bool active, string inactiveMaterialReplacementPolicyName, MaterialsReplacementPolicy materialsReplacementPolicy = null)
        {
            // An empty list leaves the object untouched.
            if (expandLevelsModes != null && expandLevelsModes.Length > 0)
            {
                // Levels beyond the list reuse the last mode, e.g. 3 modes and level 5 uses index
                // 2.
                var mode = expandLevelsModes[expandLevel < expandLevelsModes.Length ? expandLevel : expandLevelsModes.Length - 1];
                SetMode(mode, active, inactiveMaterialReplacementPolicyName, materialsReplacementPolicy);
            }
        }
    }
}
