/*
 * Builds and updates a character's visible body from setup data and a PersonAppearance, and drives
 * its Animator through named animation categories. The first Customize call creates child
 * GameObjects for every head, torso and legs variation and caches them in bodyParts; later calls
 * only toggle which variation is active and refresh that one's material. Head variations are
 * picked by visibleMood, torso and legs by bodyType. Animation requests are looked up by name in
 * the setup data and written as integer category and selector Animator parameters. Awake must run
 * before Customize, and Customize before any method that reads runtimeCharacterSetupData.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.Actors.Setup;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Helpers {
    public class CharacterBodyController : MonoBehaviour {

        /// <summary>
        /// These names are compared with the name of each CharacterSetupData.animationsSetup entry
        /// in GetAnimationSetupData, so they must match the setup data exactly.
        /// </summary>
        public static readonly string animCategorySocial = "Social";
        public static readonly string animCategoryIdleComplete = "IdleComplete";
        public static readonly string animCategoryIdlePassive = "IdlePassive";
        public static readonly string animCategoryEquipment = "Equipment";
        public static readonly string animCategoryWalking = "Walking";

        /// <summary>
        /// The appearance from the latest Customize call; bounds and material updates read race,
        /// mood, body type and per-part indices from it.
        /// </summary>
        private PersonAppearance appearance;
        /// <summary>
        /// Jagged cache indexed first by PartType, then by variation index. It is null until the
        /// first Customize call, and an inner array is null when building that part failed or it
        /// had no part sets.
        /// </summary>
        private GameObject[][] bodyParts;
        /// <summary>
        /// A single block is reused for every part, so each fill begins with Clear; otherwise a
        /// texture set for one part would carry over to the next.
        /// </summary>
        private MaterialPropertyBlock commonMaterialPropertyBlock;
        /// <summary>
        /// May be null when the GameObject has no Animator; the animation methods then return -1 or
        /// false instead of throwing.
        /// </summary>
        private Animator animator;

        public RuntimeCharacterSetupData runtimeCharacterSetupData { get; private set; }

        /// <summary>
        /// Creates the shared property block that Customize relies on, so this must run before any
        /// Customize call.
        /// </summary>
        private void Awake() {
            this.commonMaterialPropertyBlock = new MaterialPropertyBlock();
            this.animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Applies rcsd and appearance to the body. Because bodyParts is built only once, later
        /// calls cannot change the number of variations or which mesh they use; they only switch
        /// and re-material the existing objects.
        /// </summary>
        public void Customize(RuntimeCharacterSetupData rcsd, PersonAppearance appearance) {
            this.runtimeCharacterSetupData = rcsd;
            this.appearance = appearance;
            // Used only to size bodyParts on the first call.
            int bodyPartsCount = System.Enum.GetValues(typeof(PersonAppearance.BodyPart.PartType)).Length;
            if (this.bodyParts != null) {
                // Example: with four head variations and visibleMood cast to 2, index 2 gets its
                // material refreshed and is activated, while 0, 1 and 3 are deactivated. A mood
                // index at or past the count leaves every head inactive. A null inner array counts
                // as zero variations.
                for (int variationCount = this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Head] == null ? 0 : this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Head].Length, variationIdx = 0; variationIdx < variationCount; variationIdx++) {
                    GameObject headVariation = this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Head][variationIdx];
                    if (headVariation != null) {
                        if (variationIdx == (int)appearance.visibleMood) {
                            UpdateBodyPartVariation(headVariation, PersonAppearance.BodyPart.PartType.Head);
                        }
                        headVariation.SetActive(variationIdx == (int)appearance.visibleMood);
                    }
                }
                // Torso and legs are both keyed by bodyType, so they always switch together.
                for (int variationCount = this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso] == null ? 0 : this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso].Length, variationIdx = 0; variationIdx < variationCount; variationIdx++) {
                    GameObject torsoVariation = this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso][variationIdx];
                    if (torsoVariation != null) {
                        if (variationIdx == (int)appearance.bodyType) {
                            UpdateBodyPartVariation(torsoVariation, PersonAppearance.BodyPart.PartType.Torso);
                        }
                        torsoVariation.SetActive(variationIdx == (int)appearance.bodyType);
                    }
                }
                for (int variationCount = this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs] == null ? 0 : this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs].Length, variationIdx = 0; variationIdx < variationCount; variationIdx++) {
                    GameObject legsVariation = this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs][variationIdx];
                    if (legsVariation != null) {
                        if (variationIdx == (int)appearance.bodyType) {
                            UpdateBodyPartVariation(legsVariation, PersonAppearance.BodyPart.PartType.Legs);
                        }
                        legsVariation.SetActive(variationIdx == (int)appearance.bodyType);
                    }
                }
            } else {
                // First call: variation objects are created from the prefabs, and the materials
                // are applied during creation rather than through UpdateBodyPartVariation.
                this.bodyParts = new GameObject[bodyPartsCount][];
                // The enum names only become suffixes of the created objects' names; they are
                // indexed by part-set index, so a part may have no more part sets than there are
                // names.
                string[] moodsNames = System.Enum.GetNames(typeof(PersonAppearance.VisibleMood));
                this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Head] = SetupCharacterBodyPartVariationsList(PersonAppearance.BodyPart.PartType.Head, this.commonMaterialPropertyBlock, moodsNames, (int)appearance.visibleMood);
                string[] bodyTypesNames = System.Enum.GetNames(typeof(PersonAppearance.BodyType));
                this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso] = SetupCharacterBodyPartVariationsList(PersonAppearance.BodyPart.PartType.Torso, this.commonMaterialPropertyBlock, bodyTypesNames, (int)appearance.bodyType);
                // Legs reuse the body type names because, like the torso, they vary by bodyType.
                this.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs] = SetupCharacterBodyPartVariationsList(PersonAppearance.BodyPart.PartType.Legs, this.commonMaterialPropertyBlock, bodyTypesNames, (int)appearance.bodyType);
            }

            // Reset animator to set default values that were determined by the character prefab.
            // We need it so our character don't just stuck because it was stuck in one animation.
            if (this.animator != null) {
                this.animator.Rebind();
            }
        }

        /// <summary>
        /// Picks the active variation with the same rule as Customize and returns its renderer's
        /// bounds. Without a variation object or Renderer it returns a default Bounds with zero
        /// center and size. It indexes bodyParts and appearance directly, so it must follow
        /// Customize.
        /// </summary>
        public Bounds GetBodyPartBounds(PersonAppearance.BodyPart.PartType bodyPart) {
            int variationIdx = (bodyPart == PersonAppearance.BodyPart.PartType.Head) ? (int)appearance.visibleMood : (int)appearance.bodyType;
            GameObject[] variations = this.bodyParts[(int)bodyPart];
            GameObject headVariation = variations[variationIdx];
            if (headVariation != null) {
                Renderer headRenderer = headVariation.GetComponent<Renderer>();
                if (headRenderer != null) {
                    Bounds bounds = headRenderer.bounds;
                    // The center is replaced by the part's pivot converted into this object's
                    // local space, while the size stays as the renderer reported it in world
                    // space.
                    bounds.center = this.gameObject.transform.InverseTransformPoint(headRenderer.transform.position);
                    return bounds;
                }
            }
            return new Bounds();
        }

        /// <summary>
        /// Linear search by name in which the first matching entry wins. The out index points into
        /// animationsSetup and is what IsAnimation(int, int) and SelectAnimationClip expect; on no
        /// match it is -1 and the result is null.
        /// </summary>
        public CharacterSetupData.AnimationsSetupData GetAnimationSetupData(string category, out int runtimeCategoryIdx) {
            CharacterSetupData csd = this.runtimeCharacterSetupData.csd;
            for (int j = 0; j < csd.animationsSetup.Length; j++) {
                if (csd.animationsSetup[j].name == category) {
                    runtimeCategoryIdx = j;
                    return csd.animationsSetup[j];
                }
            }
            runtimeCategoryIdx = -1;
            return null;
        }

        /// <summary>
        /// Returns the category's index in animationsSetup, or -1 when there is no Animator or the
        /// name is unknown. What it changes depends on the category's mode.
        /// </summary>
        public int SetAnimation(string categoryName, int animationIdx, float speed) {
            if (this.animator == null) {
                return -1;
            }

            int runtimeCategoryIdx;
            CharacterSetupData.AnimationsSetupData animSetupData = GetAnimationSetupData(categoryName, out runtimeCategoryIdx);
            if (animSetupData == null) {
                return runtimeCategoryIdx;
            }

            // Speed is applied before the already-playing check, so repeating the current
            // animation with a new speed still changes its speed.
            this.animator.speed = speed;

            int currentCategoryParameterValue = this.animator.GetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash);
            int currentAnimationParameterValue = this.animator.GetInteger(this.runtimeCharacterSetupData.animationSelectorParameterHash);
            // Example: if the Animator holds category 3 and selector 1, a request whose category
            // value is 3 with animationIdx 1 returns here, with no clip swap and no trigger.
            if (currentCategoryParameterValue == animSetupData.categoryParameterValue && currentAnimationParameterValue == animationIdx) {
                return runtimeCategoryIdx;
            }

            switch (animSetupData.mode) {
                // Only the speed set above takes effect for this mode.
                case CharacterSetupData.AnimationsSetupData.Mode.IgnoreCategory:
                    break;

                case CharacterSetupData.AnimationsSetupData.Mode.OverrideAnimationClip:
                    // With an empty override clip name this mode leaves the clip and both
                    // parameters untouched.
                    if (animSetupData.overrideClipName.Length > 0) {
                        // The clip is swapped only when the controller is an
                        // AnimatorOverrideController; otherwise the parameters below are still
                        // written.
                        AnimatorOverrideController animatorOverrideController = this.animator.runtimeAnimatorController as AnimatorOverrideController;
                        if (animatorOverrideController != null) {
                            // A missing clip skips the swap and the Rebind, and the controller
                            // keeps its current clip.
                            AnimationClip clip = SelectAnimationClip(runtimeCategoryIdx, animationIdx);
                            if (clip != null) {
                                animatorOverrideController[animSetupData.overrideClipName] = clip;
                                this.animator.Rebind();
                            }
                        }
                        // When the category value is unchanged, only the selector differs, so the
                        // force-switch trigger is set to mark the switch. When the category
                        // changes, the trigger is reset instead.
                        if (currentCategoryParameterValue == animSetupData.categoryParameterValue) {
                            this.animator.SetTrigger(this.runtimeCharacterSetupData.animationForceSwitchParameterHash);
                        } else {
                            this.animator.ResetTrigger(this.runtimeCharacterSetupData.animationForceSwitchParameterHash);
                        }
                        this.animator.SetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash, animSetupData.categoryParameterValue);
                        this.animator.SetInteger(this.runtimeCharacterSetupData.animationSelectorParameterHash, animationIdx);
                    }
                    break;

                case CharacterSetupData.AnimationsSetupData.Mode.SetSelectorParameterIndex:
                    // This mode writes both parameters directly, with no clip swap and no trigger.
                    this.animator.SetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash, animSetupData.categoryParameterValue);
                    this.animator.SetInteger(this.runtimeCharacterSetupData.animationSelectorParameterHash, animationIdx);
                    break;
            }
            return runtimeCategoryIdx;
        }

        /// <summary>
        /// Compares only the category parameter, so any selector value matches.
        /// </summary>
        public bool IsAnimation(string categoryName) {
            if (this.animator != null) {
                int runtimeCategoryIdx;
                CharacterSetupData.AnimationsSetupData animSetupData = GetAnimationSetupData(categoryName, out runtimeCategoryIdx);
                if (animSetupData == null) {
                    return false;
                }
                int animationCategory = this.animator.GetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash);
                return (animationCategory == animSetupData.categoryParameterValue);
            }
            return false;
        }

        /// <summary>
        /// Matches only when both the category value and the selector equal the request.
        /// </summary>
        public bool IsAnimation(string categoryName, int animationIdx) {
            if (this.animator != null) {
                int runtimeCategoryIdx;
                CharacterSetupData.AnimationsSetupData animSetupData = GetAnimationSetupData(categoryName, out runtimeCategoryIdx);
                if (animSetupData == null) {
                    return false;
                }
                int animationCategory = this.animator.GetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash);
                int animationSelector = this.animator.GetInteger(this.runtimeCharacterSetupData.animationSelectorParameterHash);
                return (animationCategory == animSetupData.categoryParameterValue && animationSelector == animationIdx);
            }
            return false;
        }

        /// <summary>
        /// Takes an index as returned by SetAnimation or GetAnimationSetupData; an index outside
        /// animationsSetup gives false. It reads the setup data before checking the Animator, so it
        /// needs Customize even when there is no Animator.
        /// </summary>
        public bool IsAnimation(int categoryIdx, int animationIdx) {
            CharacterSetupData csd = this.runtimeCharacterSetupData.csd;
            if (this.animator != null && categoryIdx >= 0 && categoryIdx < csd.animationsSetup.Length) {
                CharacterSetupData.AnimationsSetupData animSetupData = csd.animationsSetup[categoryIdx];
                int animationCategory = this.animator.GetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash);
                int animationSelector = this.animator.GetInteger(this.runtimeCharacterSetupData.animationSelectorParameterHash);
                return (animationCategory == animSetupData.categoryParameterValue && animationSelector == animationIdx);
            }
            return false;
        }

        /// <summary>
        /// Returns the raw category parameter value, which is categoryParameterValue from the setup
        /// and not an index into animationsSetup.
        /// </summary>
        public int GetAnimation() {
            if (this.animator != null) {
                return this.animator.GetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash);
            }
            return -1;
        }

        /// <summary>
        /// Like GetAnimation() but also returns the selector; both values are -1 without an
        /// Animator.
        /// </summary>
        public int GetAnimation(out int animationIdx) {
            if (this.animator != null) {
                animationIdx = this.animator.GetInteger(this.runtimeCharacterSetupData.animationSelectorParameterHash);
                return this.animator.GetInteger(this.runtimeCharacterSetupData.animationCategoryParameterHash);
            }
            animationIdx = -1;
            return -1;
        }

        /// <summary>
        /// True when any configured animationsSetup entry has a name in categories. The Animator is
        /// never read, so this reports which categories are set up rather than which one is
        /// playing. An empty argument list gives false.
        /// </summary>
        public bool IsOneOfAnimationCategories(params string[] categories) {
            CharacterSetupData csd = this.runtimeCharacterSetupData.csd;
            for (int j = 0; j < csd.animationsSetup.Length; j++) {
                CharacterSetupData.AnimationsSetupData item = csd.animationsSetup[j];
                if (categories.Contains(item.name)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes the material of an existing variation. The base material is chosen by race and
        /// the cloth texture by clothesIdx. Nothing changes unless the setup provides both part
        /// textures and base materials.
        /// </summary>
        private void UpdateBodyPartVariation(GameObject variation, PersonAppearance.BodyPart.PartType bodyPartType) {
            RuntimeCharacterSetupData.RuntimeBodyPartData rbpd = this.runtimeCharacterSetupData.bodyParts[(int)bodyPartType];
            CharacterSetupData.BodyPart bpd = this.runtimeCharacterSetupData.csd.bodyParts[(int)bodyPartType];
            PersonAppearance.BodyPart bp = this.appearance.bodyParts[(int)bodyPartType];
            Material material = null;
            if (rbpd.partTextures != null && rbpd.partTextures.Length > 0 && bpd.baseMaterials != null && bpd.baseMaterials.Length > 0) {
                // The shared block is cleared first so that a texture from a previously handled
                // part does not remain.
                this.commonMaterialPropertyBlock.Clear();
                material = bpd.baseMaterials[(int)appearance.race];
                // A clothesIdx at or past the texture count skips the texture, but the race
                // material is still applied, with the block left empty.
                if (rbpd.partTextures != null && bp.clothesIdx < rbpd.partTextures.Length) {
                    var texture = rbpd.partTextures[bp.clothesIdx];
                    if (texture != null) {
                        this.commonMaterialPropertyBlock.SetTexture(bpd.clothMaterialParameterName, texture);
                    }
                }
            }
            // With no material chosen, the renderer keeps its current material and property block.
            if (material != null) {
                SkinnedMeshRenderer partRenderer = variation.GetComponent<SkinnedMeshRenderer>();
                if (partRenderer != null) {
                    partRenderer.sharedMaterial = material;
                    partRenderer.SetPropertyBlock(this.commonMaterialPropertyBlock);
                }
            }
        }

        /// <summary>
        /// Creates one GameObject per entry in the part's partSets, each using the mesh at meshIdx,
        /// and activates only activeVariationIdx. Every variation, not only the active one, gets
        /// the race material and cloth texture. It returns null when there are no sets or meshIdx
        /// is out of range for any set.
        /// </summary>
        private GameObject[] SetupCharacterBodyPartVariationsList(PersonAppearance.BodyPart.PartType partType, MaterialPropertyBlock commonMaterialPropertyBlock, string[] variationNames, int activeVariationIdx) {
            RuntimeCharacterSetupData.RuntimeBodyPartData rbpd = this.runtimeCharacterSetupData.bodyParts[(int)partType];
            CharacterSetupData.BodyPart bpd = this.runtimeCharacterSetupData.csd.bodyParts[(int)partType];
            PersonAppearance.BodyPart bp = this.appearance.bodyParts[(int)partType];
            int loopsCount = rbpd.partSets.Length;
            if (loopsCount > 0) {
                GameObject[] resultList = new GameObject[loopsCount];
                for (int j = 0; j < loopsCount; j++) {
                    // Example: meshIdx 5 against a set of 4 logs an error and returns null, so
                    // Customize stores null and later calls treat that part as having zero
                    // variations.
                    if (bp.meshIdx < 0 || bp.meshIdx >= rbpd.partSets[j].Length) {
                        Debug.LogError(string.Format("Mesh idx {0} is out of range (size: {1}).", bp.meshIdx, rbpd.partSets[j].Length));
                        return null;
                    }
                    GameObject source = rbpd.partSets[j][bp.meshIdx];
                    if (source != null) {
                        Material material = null;
                        if (rbpd.partTextures != null && rbpd.partTextures.Length > 0 && bpd.baseMaterials != null && bpd.baseMaterials.Length > 0) {
                            commonMaterialPropertyBlock.Clear();
                            material = bpd.baseMaterials[(int)appearance.race];
                            if (rbpd.partTextures != null && bp.clothesIdx < rbpd.partTextures.Length) {
                                var texture = rbpd.partTextures[bp.clothesIdx];
                                if (texture != null) {
                                    commonMaterialPropertyBlock.SetTexture(bpd.clothMaterialParameterName, texture);
                                }
                            }
                        }
                        // Names are the part type followed by the variation name, such as Torso
                        // followed by a body type name. A null source leaves its slot in the array
                        // null.
                        GameObject variation = SetupCharacterBodyPart(source, material, customMaterialPropertyBlock: commonMaterialPropertyBlock == null ? null : commonMaterialPropertyBlock, partName: partType.ToString() + variationNames[j], active: (j == activeVariationIdx));
                        resultList[j] = variation;
                    }
                }
                return resultList;
            }
            return null;
        }

        /// <summary>
        /// Builds a new GameObject holding a SkinnedMeshRenderer that shares the prefab's mesh and
        /// local bounds. The passed material replaces the prefab's only when it is non-null. A
        /// prefab without a SkinnedMeshRenderer yields null.
        /// </summary>
        private GameObject SetupCharacterBodyPart(GameObject partPrefab, Material material, MaterialPropertyBlock customMaterialPropertyBlock, string partName, bool active) {
            if (partPrefab != null) {
                GameObject variation = new GameObject();
                if (variation != null) {
                    variation.name = partPrefab.name;
                    variation.transform.localPosition = Vector3.zero;

                    SkinnedMeshRenderer sourceSMR = partPrefab.GetComponent<SkinnedMeshRenderer>();
                    if (sourceSMR != null) {
                        Mesh mesh = sourceSMR.sharedMesh;

                        SkinnedMeshRenderer targetSMR = variation.AddComponent<SkinnedMeshRenderer>();
                        // Forces Unity to keep updating the renderer's bounds even when it is off
                        // screen.
                        targetSMR.updateWhenOffscreen = true;
                        targetSMR.sharedMesh = mesh;
                        targetSMR.sharedMaterial = (material != null ? material : sourceSMR.sharedMaterial);
                        targetSMR.localBounds = sourceSMR.localBounds;
                        if (customMaterialPropertyBlock != null) {
                            targetSMR.SetPropertyBlock(customMaterialPropertyBlock);
                        }

                        // Passing false keeps the local zero position, so the part sits at this
                        // object's origin.
                        variation.transform.SetParent(this.gameObject.transform, false);
                        variation.SetActive(active);
                        return variation;
                    } else {
                        // The empty object is destroyed so no component-less child is left behind.
                        GameObject.Destroy(variation);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Callers pass an index from a successful category lookup, so only the upper bound of the
        /// category is checked. The result is null for a missing category array, an out-of-range
        /// animationIdx or a null clip.
        /// </summary>
        private AnimationClip SelectAnimationClip(int runtimeCategoryIdx, int animationIdx) {
            if (runtimeCategoryIdx < this.runtimeCharacterSetupData.animations.Length && this.runtimeCharacterSetupData.animations[runtimeCategoryIdx] != null) {
                AnimationClip[] clips = this.runtimeCharacterSetupData.animations[runtimeCategoryIdx];
                if (animationIdx >= 0 && animationIdx < clips.Length && clips[animationIdx] != null) {
                    return clips[animationIdx];
                }
            }
            return null;
        }
    }
}
