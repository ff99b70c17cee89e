/*
 * A component that only holds two inspector-set settings: a horizontal offset and a right-edge
 * flag.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.Utils {
    public class IPhoneScaler : MonoBehaviour {
        [SerializeField, EditorAssigned] protected int xOffset = 84;
        [SerializeField, EditorAssigned] protected bool rightEdge;
    }
}
