/*
 * Switches an Image between two currency icons taken from a UISpriteSelector on a referenced
 * prefab, or hides the object entirely.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.PrefabResources
{
    [AddComponentMenu("Kingdom/View/Prefab Resources/UI Selectable Sprite")]
    public class UISelectableSprite : MonoBehaviour
    {
        public GameObject spritesPrefab;

        private UISpriteSelector sprites;
        private Image img;

        private void Awake()
        {
            img = GetComponent<Image>();
            // spritesPrefab must carry a UISpriteSelector for Coins and FitBucks to set a sprite.
            sprites = spritesPrefab.GetComponent<UISpriteSelector>();
        }

        public void Coins()
        {
            gameObject.SetActive(true);
            img.sprite = sprites.coinsIcon;
        }

        public void FitBucks()
        {
            gameObject.SetActive(true);
            img.sprite = sprites.fitbucksIcon;
        }

        public void Empty()
        {
            gameObject.SetActive(false);
        }
    }
}
