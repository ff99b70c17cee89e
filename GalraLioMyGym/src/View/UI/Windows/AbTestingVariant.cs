/*
 * Serialized Unity component for one A/B test variant; Key returns the fixed string "default" when
 * the default flag is set, otherwise the assigned key.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class AbTestingVariant : MonoBehaviour
    {
        [EditorAssigned, Tooltip("This window is default one"), SerializeField]
        private bool isDefault;
        [EditorAssigned, Tooltip("Unique Id of this window"), SerializeField]
        private string key;

        public bool IsDefault => isDefault;
        public string Key => IsDefault ? "default" : key;

    }
}
