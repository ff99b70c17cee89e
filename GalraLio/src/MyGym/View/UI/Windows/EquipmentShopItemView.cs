/*
 * Declares an empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalraLio.MyGym.View;
using GalraLio.MyGym.Data;
using JetBrains.Annotations;
using InspectorHelpers;
using GalraLio.MyGym.View.WaypointsWalker.StateMachineBehaviours;

namespace GalraLio.MyGym.View.UI.Windows {
    public class EquipmentShopItemView : MonoBehaviour {
	}
}
