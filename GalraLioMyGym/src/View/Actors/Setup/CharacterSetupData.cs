using System;
using GalraLio.MyGym.CustomAssets.Lists;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Setup
{
    /// <summary>
    /// Inspector description of one kind of character: which persons it is used for, its prefab,
    /// its body part variations, its animations and where it may walk.
    /// </summary>
    [Serializable]
    public class CharacterSetupData
    {
        public CharacterTypeKey characterTypeKey;
        public GameObject characterPrefab;

        /// <summary>
        /// One entry per PersonAppearance.BodyPart.PartType, in the order of that enum.
        /// </summary>
        [Header("Body parts")]
        public BodyPart[] bodyParts;

        [Header("Animations")]
        public string animationCategoryParameter = string.Empty;
        public string animationSelectorParameter = string.Empty;
        public string animationForceSwitchParameter = string.Empty;
        public AnimationsSetupData[] animationsSetup;

        /// <summary>
        /// Navigation mesh areas the character walks on normally, and when it goes to another
        /// room.
        /// </summary>
        [Header("Navigation")]
        public string[] normalWalkNavigationAreas;
        public string[] transferNavigationAreas;

        /// <summary>
        /// Seconds the character takes to slide onto an equipment approach point.
        /// </summary>
        public float exerciseApproachTransitionTime;

        /// <summary>
        /// A character farther than this from where it should be moves there quickly, in
        /// quickInterpolationTime seconds.
        /// </summary>
        public float quickInterpolationDistance;
        public float quickInterpolationTime;

        [Serializable]
        public class BodyPart
        {
            /// <summary>
            /// The mesh variations of the part; the appearance's mesh index picks the object in
            /// each set.
            /// </summary>
            public GameObjectsList[] appearanceSets;

            /// <summary>
            /// Cloth textures; the appearance's clothes index picks one.
            /// </summary>
            public Texture2DsList texturesList;

            /// <summary>
            /// One material per PersonAppearance race value.
            /// </summary>
            public Material[] baseMaterials;

            public string clothMaterialParameterName;
        }

        [Serializable]
        public class AnimationsSetupData
        {
            public enum Mode
            {
                /// <summary>The category sets no animator parameters.</summary>
                IgnoreCategory,
                /// <summary>The chosen clip replaces overrideClipName in the animator override controller.</summary>
                OverrideAnimationClip,
                /// <summary>The animation index goes to the selector parameter.</summary>
                SetSelectorParameterIndex,
            }

            public string name;
            public Mode mode;
            public int categoryParameterValue;
            public string overrideClipName = string.Empty;
            public AnimationClipsList overrideAnimations;
        }
    }
}
