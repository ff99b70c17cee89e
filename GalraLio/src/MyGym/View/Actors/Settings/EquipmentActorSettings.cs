/*
 * Serializable group of inspector-tuned values for equipment actors. It holds tween scale, time
 * and easing for the selection ping, selection marker, upgrade ping and upgrade jump. It also
 * holds selection colours, sorting layers for selection and carpets in normal and active use, a
 * default material replacement policy, and tags for the wrong-placement and locked material
 * policies.
 */
using System;

using GalraLio.MyGym.CustomAssets;

using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Settings
{
    [Serializable]
    public class EquipmentActorSettings
    {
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

        /// <summary>
        /// The SortingLayer attribute gives an inspector picker, but the chosen layer is stored as
        /// an int.
        /// </summary>
        [UnityToolbag.SortingLayer]
        public int selectionNormalLayer;
        [UnityToolbag.SortingLayer]
        public int selectionActiveLayer;

        [UnityToolbag.SortingLayer]
        public int carpetsNormalLayer;
        [UnityToolbag.SortingLayer]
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
