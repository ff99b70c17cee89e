/*
 * Implements ActionIcon's properties over a Button and over child parts found by name: "Panel"
 * (self or child) for the background, "Icon" and "Level" images, and a "Label" text. Each part is
 * looked up on first use and cached. A failed lookup makes the setter do nothing and is retried on
 * the next set. A null sprite or empty text hides the part.
 */
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Single Action Icon")]
    [DisallowMultipleComponent]
    public class SingleActionIcon : ActionIcon
    {
        /// <summary>
        /// Serializable holder binding this icon type to OverheadIconInstanceHolder. The
        /// constructors only forward their arguments.
        /// </summary>
        [System.Serializable]
        public class Holder : OverheadIconInstanceHolder<SingleActionIcon>
        {
            public Holder() {}
            public Holder(SingleActionIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
        }

        public override UnityEngine.Events.UnityEvent onClick
        {
            get
            {
                if (button == null)
                    button = GetComponent<Button>();
                // Null when the object has no Button.
                return button?.onClick;
            }
        }
        public override bool interactable
        {
            get
            {
                if (button == null)
                    button = GetComponent<Button>();
                // Reports false when there is no Button.
                return (button != null ? button.interactable : false);
            }
            set
            {
                if (button == null)
                    button = GetComponent<Button>();
                if (button != null)
                    button.interactable = value;
            }
        }
        public override Sprite backgroundSprite
        {
            set
            {
                if (backgroundImage == null)
                {
                    backgroundImage = gameObject.GetComponentInSelfOrChild<Image>("Panel");
                    if (backgroundImage == null)
                        return;
                }
                // Only the Image component is toggled, because the lookup may return this object
                // itself, and deactivating it would hide the whole icon.
                backgroundImage.enabled = (value != null);
                backgroundImage.sprite  = value;
            }
        }
        public override Sprite levelSprite
        {
            set
            {
                if (levelImage == null)
                {
                    levelImage = gameObject.GetComponentInChild<Image>("Level");
                    if (levelImage == null)
                        return;
                }

                levelImage.sprite = value;
                levelImage.gameObject.SetActive(value != null);
            }
        }

        public override Sprite iconSprite
        {
            set
            {
                if (iconImage == null)
                {
                    iconImage = gameObject.GetComponentInChild<Image>("Icon");

                    if (iconImage == null)
                        return;
                }

                iconImage.sprite = value;
                iconImage.gameObject.SetActive(value != null);
            }
        }

        public override string labelText
        {
            set
            {
                if (labelText_ == null)
                {
                    labelText_ = gameObject.GetComponentInChild<Text>("Label");

                    if (labelText_ == null)
                        return;
                }
                labelText_.text = value;
                // A null or empty string hides the label object.
                labelText_.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        /// <summary>
        /// Cached by the properties above on first successful lookup.
        /// </summary>
        private Button button;
        private Image backgroundImage;
        private Image iconImage;
        private Image levelImage;
        private Text  labelText_;
    }
}
