/*
 * Shared base for unlock toggles. SetMode applies one Mode to the object by enabling its
 * AutoHider, swapping materials through a MaterialsReplacement policy, and activating or hiding
 * the GameObject. It remembers the last mode and activity and skips all work when both repeat. The
 * MaterialsReplacement and AutoHider components are looked up on first use and cached.
 */
using System;
using GalraLio.MyGym.CustomAssets;
using GalraLio.MyGym.View.Actions;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
    [DisallowMultipleComponent]
    public abstract class UnlockToggleBase : MonoBehaviour
    {
        /// <summary>
        /// Each mode combines visibility (show, hide, auto-hide, or leave as is) with whether
        /// replacement materials apply. The two NoChange modes leave the AutoHider and the
        /// GameObject's activity untouched.
        /// </summary>
        public enum Mode
        {
            AlwaysShowDefaultMaterials,
            AlwaysHide,
            AutoHideDefaultMaterials,
            AlwaysShowReplaceMaterials,
            AutoHideReplaceMaterials,
            NoChangeReplaceMaterials,
            NoChangeDefaultMaterials
        }

        /// <summary>
        /// Records whether replacement is currently in effect, so ResetBackMaterials runs only
        /// after a ReplaceMaterials call.
        /// </summary>
        private bool replacedMaterials = false;
        
        private MaterialsReplacement cachedMaterialsReplacement;
        protected MaterialsReplacement materialsReplacement
        {
            get
            {
                // When the object has no such component, the lookup runs again on every access.
                if (cachedMaterialsReplacement == null)
                    cachedMaterialsReplacement = GetComponent<MaterialsReplacement>();
                return cachedMaterialsReplacement;
            }
        }

        private AutoHider cachedAutoHider;
        protected AutoHider autoHider
        {
            get
            {
                if (cachedAutoHider == null)
                    cachedAutoHider = GetComponent<AutoHider>();
                return cachedAutoHider;
            }
        }

        private Mode? cachedMode = null;
        private bool? cachedActiveState = null;
        
        protected void SetMode(Mode mode, bool active, string inactiveMaterialReplacementPolicyName, MaterialsReplacementPolicy materialsReplacementPolicy = null)
        {
            // Reapplies when nothing is cached yet, or when either the mode or the activity has
            // changed.
            if (!cachedMode.HasValue || !cachedActiveState.HasValue || cachedMode.Value != mode || cachedActiveState.Value != active)
            {
                cachedMode = mode;
                
                // The AutoHider is enabled only for an active toggle in an auto-hide mode; a
                // NoChange mode keeps the AutoHider's current enabled state.
                if (autoHider != null && mode != Mode.NoChangeDefaultMaterials && mode != Mode.NoChangeReplaceMaterials)
                    autoHider.enabled = active && (mode == Mode.AutoHideDefaultMaterials || mode == Mode.AutoHideReplaceMaterials);
                
                // Materials change only when a policy, a MaterialsReplacement component and a
                // non-empty policy name are all present.
                if (materialsReplacementPolicy != null && materialsReplacement != null && inactiveMaterialReplacementPolicyName != null && inactiveMaterialReplacementPolicyName != String.Empty)
                {
                    if (mode == Mode.AutoHideReplaceMaterials || mode == Mode.AlwaysShowReplaceMaterials || mode == Mode.NoChangeReplaceMaterials)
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

                // cachedActiveState is set only here, so while only NoChange modes have been
                // applied it stays null and every call reapplies.
                if (mode != Mode.NoChangeDefaultMaterials && mode != Mode.NoChangeReplaceMaterials) 
                {
                    cachedActiveState = active;
                    // Every mode that reaches this point except AlwaysHide activates the object;
                    // the auto-hide modes leave hiding to the AutoHider.
                    var activeObject = (mode != Mode.AlwaysHide)? true : false;
                    if(gameObject.activeSelf != activeObject)
                        gameObject.SetActive(activeObject);
                }
            }
        }
    }
}
