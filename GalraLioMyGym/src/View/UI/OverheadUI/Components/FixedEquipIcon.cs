/*
 * Icon with an avatar image and a click event taken lazily from a Button on the same object;
 * OnClick is null when there is no Button.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    public class FixedEquipIcon : MonoBehaviour
    {
        public Sprite Avatar
        {
            set => avatar.sprite = value;
        }
        public UnityEngine.Events.UnityEvent  OnClick
        {
            get
            {
                if (button == null)
                    button = GetComponent<Button>();
                return button?.onClick;
            }
        }
        private Button button;
        /// <summary>
        /// Must be assigned in the editor, because the Avatar setter uses it without a null check.
        /// </summary>
        [EditorAssigned]
        [SerializeField] protected Image avatar;
    }
}
