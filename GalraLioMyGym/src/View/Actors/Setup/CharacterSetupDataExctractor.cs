/*
 * Converts the authored character setup entries into runtime records. It hashes the animator
 * parameter names, collects body part prefab sets and textures, gathers override animation clip
 * arrays and turns navigation area lists into masks. ToRuntimeFrom walks the input and calls
 * PrepareRuntimeCharacterSetupData for each entry, which in turn calls PrepareRuntimeBodyPartData
 * for each body part.
 */
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data.Person;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Setup
{
    /// <summary>
    /// Turns the characters setup data into its runtime form. Entry i of the result belongs to
    /// entry i of the input, so both arrays can be indexed alike.
    /// </summary>
    public static class CharacterSetupDataExctractor
    {
        public static RuntimeCharacterSetupData[] ToRuntimeFrom(CharacterSetupData[] charactersSetupData)
        {
            // An empty set gives a null array, not an empty one.
            if (charactersSetupData != null && charactersSetupData.Length > 0)
            {
                // The result is allocated at the input length so that its indices line up with the
                // input.
                RuntimeCharacterSetupData[] runtimeCharactersSetupData = new RuntimeCharacterSetupData[charactersSetupData.Length];
                for (int idx = 0; idx < charactersSetupData.Length; idx++)
                {
                    RuntimeCharacterSetupData runtimeData = PrepareRuntimeCharacterSetupData(charactersSetupData[idx]);
                    if (runtimeData != null)
                    {
                        runtimeCharactersSetupData[idx] = runtimeData;
                    }
                    else
                    {
                        Debug.LogError($"Character Manager: Failed to initialize runtime character data for character at position {idx}.");
                    }
                }
                return runtimeCharactersSetupData;
            }

            // A null input also ends here, so callers get null for both a null and an empty input.
            Debug.LogWarning("Character Manager: No character setup data present.");
            return null;
        }

        private static RuntimeCharacterSetupData PrepareRuntimeCharacterSetupData(CharacterSetupData csd)
        {
            // The animator parameter names are hashed once here, so later animator calls can pass
            // ints instead of strings.
            RuntimeCharacterSetupData r = new RuntimeCharacterSetupData(csd);

            // An empty parameter name leaves its hash unset instead of hashing an empty string.
            if (!string.IsNullOrEmpty(csd.animationCategoryParameter))
            {
                r.animationCategoryParameterHash = Animator.StringToHash(csd.animationCategoryParameter);
            }

            if (!string.IsNullOrEmpty(csd.animationSelectorParameter))
            {
                r.animationSelectorParameterHash = Animator.StringToHash(csd.animationSelectorParameter);
            }

            if (!string.IsNullOrEmpty(csd.animationForceSwitchParameter))
            {
                r.animationForceSwitchParameterHash = Animator.StringToHash(csd.animationForceSwitchParameter);
            }

            // The runtime body part array has the same length as the authored one. A null or empty
            // authored list leaves r.bodyParts unset.
            if (csd.bodyParts != null && csd.bodyParts.Length > 0)
            {
                r.bodyParts = new RuntimeCharacterSetupData.RuntimeBodyPartData[csd.bodyParts.Length];
                for (int idx = 0; idx < csd.bodyParts.Length; idx++)
                {
                    // Body parts are indexed by PartType, so the order of csd.bodyParts must
                    // follow that enum's values.
                    r.bodyParts[idx] = PrepareRuntimeBodyPartData(csd, (PersonAppearance.BodyPart.PartType)idx);
                }
            }

            if (csd.animationsSetup != null && csd.animationsSetup.Length > 0)
            {
                // This is a jagged array with one clip row per animation setup entry. An entry
                // without an override list becomes a null row, so consumers must check each row.
                r.animations = new AnimationClip[csd.animationsSetup.Length][];
                for (int idx = 0; idx < csd.animationsSetup.Length; idx++)
                {
                    AnimationClipsList clips = csd.animationsSetup[idx].overrideAnimations;
                    r.animations[idx] = clips != null ? clips.array : null;
                }
            }

            // Walking and room transfer get separate masks, built by the same helper from their
            // own area lists.
            r.normalWalkAreaMask = RuntimeCharacterSetupData.GetNavigationAreaMask(csd.normalWalkNavigationAreas);
            r.transferAreaMask = RuntimeCharacterSetupData.GetNavigationAreaMask(csd.transferNavigationAreas);

            return r;
        }

        private static RuntimeCharacterSetupData.RuntimeBodyPartData PrepareRuntimeBodyPartData(CharacterSetupData csd, PersonAppearance.BodyPart.PartType bodyPartType)
        {
            RuntimeCharacterSetupData.RuntimeBodyPartData rbp = new RuntimeCharacterSetupData.RuntimeBodyPartData();
            // A null authored body part yields an empty runtime record rather than null, so
            // r.bodyParts never holds a null slot.
            CharacterSetupData.BodyPart bp = csd.bodyParts[(int)bodyPartType];
            if (bp == null)
            {
                return rbp;
            }

            if (bp.appearanceSets != null && bp.appearanceSets.Length > 0)
            {
                rbp.partSets = new GameObject[bp.appearanceSets.Length][];
                for (int idx = 0; idx < bp.appearanceSets.Length; idx++)
                {
                    GameObjectsList appearanceSet = bp.appearanceSets[idx];
                    // A missing appearance set leaves a null row, which keeps the partSets indices
                    // aligned with the authored sets.
                    rbp.partSets[idx] = appearanceSet != null ? appearanceSet.array : null;
                }
            }

            if (bp.texturesList != null)
            {
                // Without a texture list, partTextures keeps its default value.
                rbp.partTextures = bp.texturesList.array;
            }

            return rbp;
        }
    }
}
