/*
 * Base component that toggles its game object between shown, hidden and auto-hidden states and
 * swaps its materials using a named replacement policy; subclasses drive it through SetMode. It
 * lazily looks up sibling MaterialsReplacement and AutoHider components. It also remembers the
 * last mode and active flag so an identical repeated call returns immediately.
 */
using UnityEngine;
using View.Actions;

namespace View.Rooms
{
    [DisallowMultipleComponent]
    public abstract class UnlockToggleBase : MonoBehaviour
    {
        public enum Mode
        {
            /// <summary>
            /// Use default materials from Prefab.
            /// </summary>
            AlwaysShowDefaultMaterials,

            /// <summary>
            /// The object is deactivated, and the AutoHider is disabled if present.
            /// </summary>
            AlwaysHide,

            /// <summary>
            /// The object stays active, and the AutoHider is enabled only while the active argument
            /// is true.
            /// </summary>
            AutoHideDefaultMaterials,

            /// <summary>
            /// Use materials from specific region from MaterialPolicyProvider.
            /// </summary>
            AlwaysShowReplaceMaterials,

            /// <summary>
            /// Use materials from specific region from MaterialPolicyProvider when it is not availiable.
            /// Use default materials from Prefab when it is availiable.
            /// </summary>
            AutoHideReplaceMaterials,

            /// <summary>
            /// Leaves both the object's active state and the AutoHider untouched, but still applies
            /// replacement materials.
            /// </summary>
            NoChangeReplaceMaterials,

            /// <summary>
            /// Use default materials from Prefab.
            /// </summary>
            NoChangeDefaultMaterials,
        }

        /// <summary>
        /// Set after a replacement so that a later default-material mode resets materials only when
        /// they were actually swapped.
        /// </summary>
        private bool replacedMaterials = false;
        private MaterialsReplacement cachedMaterialsReplacement;
        private AutoHider cachedAutoHider;

        /// <summary>
        /// Both stay null until the first SetMode, so the first call is never skipped.
        /// </summary>
        private Mode? cachedMode = null;
        private bool? cachedActiveState = null;

        protected MaterialsReplacement materialsReplacement //for comfortable access
        {
            get
            {
                // Unity's null check also matches a destroyed component, and when none exists the
                // lookup repeats on every access.
                if (cachedMaterialsReplacement == null)
                    cachedMaterialsReplacement = GetComponent<MaterialsReplacement>();
                return cachedMaterialsReplacement;
            }
        }

        protected AutoHider autoHider //for comfortable access
        {
            get
            {
                if (cachedAutoHider == null)
                    cachedAutoHider = GetComponent<AutoHider>();
                return cachedAutoHider;
            }
        }

        protected void SetMode(Mode mode, bool active, string inactiveMaterialReplacementPolicyName, CustomAssets.MaterialsReplacementPolicy materialsReplacementPolicy = null)
        {
            // Skipped only when both the mode and the active flag match the last recorded values.
            if ((cachedMode != null) && (cachedActiveState != null) && (cachedMode.Value == mode) && (cachedActiveState.Value == active))
                return;

            cachedMode = mode;
            // NoChange modes leave the AutoHider's enabled state as it was.
            if ((autoHider != null) && (mode != Mode.NoChangeDefaultMaterials) && (mode != Mode.NoChangeReplaceMaterials))
                autoHider.enabled = (active && ((mode == Mode.AutoHideDefaultMaterials) || (mode == Mode.AutoHideReplaceMaterials)));

            // The material step needs a policy, a MaterialsReplacement component and a non-empty
            // policy name; if any is missing, materials are not touched for any mode.
            if ((materialsReplacementPolicy != null) && (materialsReplacement != null) && (inactiveMaterialReplacementPolicyName != null) && (inactiveMaterialReplacementPolicyName != string.Empty))
            {
                if ((mode == Mode.AutoHideReplaceMaterials) || (mode == Mode.AlwaysShowReplaceMaterials) || (mode == Mode.NoChangeReplaceMaterials))
                {
                    materialsReplacement.ReplaceMaterials(inactiveMaterialReplacementPolicyName, materialsReplacementPolicy);
                    replacedMaterials = true;
                }
                else
                {
                    if (replacedMaterials)
                    {
                        materialsReplacement.ResetBackMaterials(inactiveMaterialReplacementPolicyName);
                        replacedMaterials = false;
                    }
                }
            }

            switch (mode)
            {
                case Mode.NoChangeDefaultMaterials:
                case Mode.NoChangeReplaceMaterials:
                    break;
                default:
                    // The active flag is recorded only for modes that manage activation. After a
                    // NoChange call, the stored flag still holds the value from an earlier call.
                    cachedActiveState = active;
                    // Only AlwaysHide deactivates the object. For example,
                    // AutoHideDefaultMaterials with active false keeps it active and just disables
                    // the AutoHider.
                    bool activeState = (mode != Mode.AlwaysHide);
                    if (gameObject.activeSelf != activeState)
                        gameObject.SetActive(activeState);
                    break;
            }
        }
    }
}
