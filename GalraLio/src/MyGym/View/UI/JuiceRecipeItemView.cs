/*
 * A list-item view for a juice recipe that looks up the Image and JuiceDragHandler on the "icon"
 * child through its generic view, and exposes the sprite, the attention marker and the icon's
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Juice;

namespace GalraLio.MyGym.View.UI
{
    [RequireComponent(typeof(UIGenericView))]
    [DisallowMultipleComponent]
    public class JuiceRecipeItemView : UIGenericMonoBehaviour
    {
        public JuiceDragHandler dragHandler;

        Image image;

        /// <summary>
        /// Both lookups use the child named "icon". The icon setter and imgObj read the cached
        /// image, so they need Awake to have run first.
        /// </summary>
        void Awake()
        {
            this.image = this.genericView.GetComponent<Image>("icon");
            this.dragHandler = this.genericView.GetComponent<JuiceDragHandler>("icon");
        }

        public Sprite icon
        {
            set
            {
                this.image.sprite = value;
            }
        }

        public bool attention
        {
            set
            {
                // Toggles the child named "attention" on or off.
                this.genericView.SetActive("attention", value);
            }
        }

        public GameObject imgObj
        {
            get
            {
                return image.gameObject;
            }
        }
    }
}
