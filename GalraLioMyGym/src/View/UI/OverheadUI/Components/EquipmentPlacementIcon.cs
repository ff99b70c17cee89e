/*
 * Wraps the four buttons of the placement panel so that callers can subscribe to them and toggle
 * them even when a button is not assigned in the inspector. When a button is missing, its click
 * property returns a private event that no button invokes, so listeners added to it are kept but
 * never fire. The visibility setters switch the button's game object on or off, while confirm is
 * toggled through interactivity instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    /// <summary>
    /// Overhead panel over an equipment item being placed or moved: confirm, cancel, rotate and
    /// sell (or store) buttons.
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Equipment Placement Icon")]
    [DisallowMultipleComponent]
    public class EquipmentPlacementIcon : MonoBehaviour
    {
        /// <summary>
        /// Serializable subclass that binds the generic holder to this component, so it can be
        /// passed to IActor.SetOverheadUIIcon with this icon type.
        /// </summary>
        [System.Serializable]
        public class Holder : OverheadIconInstanceHolder<EquipmentPlacementIcon>
        {
            /// <summary>
            /// A parameterless constructor, which Unity serialization needs to create the holder.
            /// </summary>
            public Holder() {}
            public Holder(EquipmentPlacementIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
        }

        [SerializeField] private Button confirmButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button rotateButton;
        [SerializeField] private Button sellButton;

        /// <summary>
        /// These events are created once per component, so listeners added while a button is
        /// missing stay on the same object across reads.
        /// </summary>
        private readonly Button.ButtonClickedEvent confirmFallback = new Button.ButtonClickedEvent();
        private readonly Button.ButtonClickedEvent cancelFallback = new Button.ButtonClickedEvent();
        private readonly Button.ButtonClickedEvent rotateFallback = new Button.ButtonClickedEvent();
        private readonly Button.ButtonClickedEvent sellFallback = new Button.ButtonClickedEvent();

        public Button.ButtonClickedEvent onConfirmClick => confirmButton != null ? confirmButton.onClick : confirmFallback;
        public Button.ButtonClickedEvent onCancelClick => cancelButton != null ? cancelButton.onClick : cancelFallback;
        public Button.ButtonClickedEvent onRotateClick => rotateButton != null ? rotateButton.onClick : rotateFallback;
        public Button.ButtonClickedEvent onSellClick => sellButton != null ? sellButton.onClick : sellFallback;

        /// <summary>
        /// Confirm can be pressed only while the item stands on a valid place.
        /// </summary>
        public bool confirmActive
        {
            set
            {
                if (confirmButton != null)
                {
                    // Only interactable changes, so the button stays shown but cannot be pressed.
                    confirmButton.interactable = value;
                }
            }
        }

        public bool cancelVisible { set { SetVisible(cancelButton, value); } }
        public bool rotateVisible { set { SetVisible(rotateButton, value); } }
        public bool sellVisible { set { SetVisible(sellButton, value); } }

        private static void SetVisible(Button button, bool visible)
        {
            if (button != null)
            {
                button.gameObject.SetActive(visible);
            }
        }
    }
}
