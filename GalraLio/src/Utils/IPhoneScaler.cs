/*
 * Component that holds two inspector-set fields: a right-edge flag and an x offset that defaults
 * to 84.
 */
using UnityEngine;

namespace GalraLio.Utils
{
    using JetBrains.Annotations;

    public class IPhoneScaler : MonoBehaviour
    {
        [SerializeField, EditorAssigned] protected bool rightEdge; 
        [SerializeField, EditorAssigned] protected int xOffset = 84;
    }
}
