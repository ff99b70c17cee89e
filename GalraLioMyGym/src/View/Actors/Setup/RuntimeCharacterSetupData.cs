using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.Actors.Helpers;
using UnityEngine;
using UnityEngine.AI;

namespace GalraLio.MyGym.View.Actors.Setup
{
    /// <summary>
    /// A CharacterSetupData made ready for play: animator parameter hashes, the part objects and
    /// textures pulled out of their list assets, and navigation area masks.
    /// </summary>
    public class RuntimeCharacterSetupData
    {
        public readonly CharacterSetupData csd;

        public int animationCategoryParameterHash;
        public int animationSelectorParameterHash;
        public int animationForceSwitchParameterHash;

        /// <summary>
        /// Indexed by PersonAppearance.BodyPart.PartType.
        /// </summary>
        public RuntimeBodyPartData[] bodyParts;

        /// <summary>
        /// Override clips per animation category, in the order of csd.animationsSetup.
        /// </summary>
        public AnimationClip[][] animations;

        public int normalWalkAreaMask;
        public int transferAreaMask;

        public RuntimeCharacterSetupData(CharacterSetupData csd)
        {
            this.csd = csd;
        }

        public class RuntimeBodyPartData
        {
            /// <summary>
            /// Mesh variation objects per appearance set.
            /// </summary>
            public GameObject[][] partSets;

            public Texture2D[] partTextures;
        }

        /// <summary>
        /// Mask with the bits of the named navigation mesh areas; unknown names add nothing.
        /// </summary>
        public static int GetNavigationAreaMask(string[] areaNames)
        {
            int mask = 0;
            if (areaNames == null)
            {
                return mask;
            }
            foreach (var areaName in areaNames)
            {
                int area = NavMesh.GetAreaFromName(areaName);
                if (area >= 0)
                {
                    mask |= 1 << area;
                }
            }
            return mask;
        }

        /// <summary>
        /// Builds a hidden copy of the character dressed as the appearance, to be shown in UI
        /// slots. materialPolicyName names the material replacement meant for portraits; the copy
        /// keeps the prefab's materials, as no replacement policy asset is part of this data.
        /// </summary>
        public CharacterPortrait CreatePortrait(Transform parent, PersonAppearance appearance, string materialPolicyName)
        {
            if (csd.characterPrefab == null)
            {
                Debug.LogError("RuntimeCharacterSetupData: no character prefab, cannot create a portrait.");
                return null;
            }

            var portraitObject = Object.Instantiate(csd.characterPrefab, parent, false);
            portraitObject.name = csd.characterPrefab.name + " (portrait)";
            portraitObject.SetActive(false);

            var portrait = portraitObject.GetComponent<CharacterPortrait>();
            if (portrait == null)
            {
                portrait = portraitObject.AddComponent<CharacterPortrait>();
            }
            portrait.bodyController.Customize(this, appearance);
            return portrait;
        }
    }
}
