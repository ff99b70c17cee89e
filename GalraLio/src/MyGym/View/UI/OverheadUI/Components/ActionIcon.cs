/*
 * Abstract base for overhead action icons. It holds the four sprite lists that
 * OverheadUIDataCharacter.ApplyData indexes into, and virtual setters that do nothing here, so a
 * subclass overrides only the parts it actually displays.
 */
namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    using CustomAssets.Lists;
    using UnityEngine;
    using UnityEngine.Events;

    public abstract class ActionIcon : MonoBehaviour
    {
        public SpritesList backgroundImages;
        public SpritesList iconsImages;
        public SpritesList exerciseImages;
        public SpritesList levelImages;

        /// <summary>
        /// Auto-property with no setter, so it stays null unless a subclass overrides it.
        /// </summary>
        public virtual UnityEvent onClick { get; }

        public virtual bool interactable { get; set; }
        public virtual Sprite backgroundSprite
        {
            set { }
        }
        public virtual Sprite levelSprite
        {
            set { }
        }
        public virtual Sprite iconSprite
        {
            set { }
        }
        public virtual string labelText
        {
            set { }
        }
    }
}
