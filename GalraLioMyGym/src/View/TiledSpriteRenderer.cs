using UnityEngine;

namespace GalraLio.MyGym.View
{
    /// <summary>
    /// Sprite of a tiled surface (walls and floors of rooms). The sprite is drawn by the
    /// SpriteRenderer on the same object; setting a sprite hands it to that renderer.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class TiledSpriteRenderer : MonoBehaviour
    {
        [SerializeField] private Sprite _sprite;

        private SpriteRenderer spriteRenderer;

        public Sprite sprite => _sprite;

        private SpriteRenderer Renderer
        {
            get
            {
                if (spriteRenderer == null)
                {
                    spriteRenderer = GetComponent<SpriteRenderer>();
                }
                return spriteRenderer;
            }
        }

        private void Awake()
        {
            if (_sprite != null)
            {
                SetSprite(_sprite);
            }
        }

        public void SetSprite(Sprite newSprite)
        {
            _sprite = newSprite;
            if (Renderer != null)
            {
                Renderer.sprite = newSprite;
            }
        }
    }
}
