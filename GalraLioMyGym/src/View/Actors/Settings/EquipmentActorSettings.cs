/*
 * Groups the Inspector-tuned values for equipment actors. These cover the selection ping and
 * marker tweens, selection colours and sorting layers, material replacement policy tags, and the
 * upgrade ping and jump tweens.
 */
namespace GalraLio.MyGym.View.Actors.Settings
{
    using CustomAssets;
    using UnityEngine;
    using UnityToolbag;

    [System.Serializable]
    public class EquipmentActorSettings
    {
        /// <summary>
        /// Each effect pairs a target scale or offset with a time and a LeanTween ease type. The
        /// colours tint the selection when it is inactive, active, or in a wrong placement.
        /// </summary>
        [Header("Selection settings")]
        public Vector3 selectionPingScale;
        public float selectionPingTime;
        public LeanTweenType selectionPingEaseType;
        public Vector3 selectionMarkerScale;
        public float selectionMarkerScaleTime;
        public LeanTweenType selectionMarkerEaseType;
        public Color inactiveSelection;
        public Color activeSelection;
        public Color wrongPlacement;

        [SortingLayer]
        public int selectionNormalLayer;
        [SortingLayer]
        public int selectionActiveLayer;
        [SortingLayer]
        public int carpetsNormalLayer;
        [SortingLayer]
        public int carpetsActiveLayer;

        [Header("Materials replacement settings")]
        public MaterialsReplacementPolicy defaultMaterialReplacementPolicy;
        public string wrongPlacementMaterialPolicyTag;
        public string lockedEquipmentMaterialPolicyTag;

        [Header("Upgrade settings")]
        public Vector3 upgradePingScale;
        public float upgradePingTime;
        public LeanTweenType upgradePingEaseType;
        public Vector3 upgradePingJump;
        public float upgradePingJumpTime;
        public LeanTweenType upgradePingJumpEaseType;
    }
}
