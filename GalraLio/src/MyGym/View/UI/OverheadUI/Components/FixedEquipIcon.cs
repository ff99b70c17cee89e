/*
 * Overhead icon for repaired equipment; its write-only Avatar property assigns the sprite of the
 * editor-assigned Image.
 */
using JetBrains.Annotations;

using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    public class FixedEquipIcon : MonoBehaviour
    {
        [SerializeField, EditorAssigned] protected Image avatar;

        public Sprite Avatar
        {
            set { avatar.sprite = value; }
        }
    }
}
