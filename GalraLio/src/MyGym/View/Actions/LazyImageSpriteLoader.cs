/*
 * Replaces a UI Image's sprite with one from a LazyLoadSprite when the component starts or is
 * re-enabled. On disable it puts the Image's own sprite back and can also unload the lazy
 * resource. The first TryLoad remembers that original sprite. A load is tried only while the Image
 * still shows it, using the cached resource if there is one and an async load otherwise.
 */
using GalraLio.MyGym.Core.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Actions
{
    public class LazyImageSpriteLoader : MonoBehaviour
    {
        [SerializeField] protected LazyLoadSprite lazyLoadSprite;
        [SerializeField] protected Image targetImage;
        [SerializeField] protected bool unloadOnDisable;

        private bool wasStarted;
        private Sprite originalSprite;

        private void Start()
        {
            if (targetImage == null) return;

            wasStarted = true;
            TryLoad();
        }

        private void OnEnable()
        {
            if (targetImage == null) return;

            // On the first activation OnEnable runs before Start, so the first load waits for
            // Start; after that, each re-enable loads again.
            if (wasStarted)
            {
                TryLoad();
            }
        }

        private void OnDisable()
        {
            if (targetImage == null || !wasStarted) return;

            if (originalSprite != null)
            {
                targetImage.sprite = originalSprite;
            }

            if (unloadOnDisable)
            {
                lazyLoadSprite.Unload();
            }
        }

        private void TryLoad()
        {
            if (originalSprite == null)
            {
                originalSprite = targetImage.sprite;
            }

            if (object.ReferenceEquals(targetImage.sprite, originalSprite) && lazyLoadSprite.IsValidResource)
            {
                var resource = lazyLoadSprite.Resource;
                if (resource != null)
                {
                    OnLoadComplete(resource);
                }
                else
                {
                    lazyLoadSprite.LoadAsync(this, OnLoadComplete);
                }
            }
        }

        private void OnLoadComplete(Sprite sprite)
        {
            // A result that arrives after the object was deactivated is dropped, so the sprite
            // restored by OnDisable is not overwritten.
            if (sprite != null && gameObject.activeInHierarchy)
            {
                targetImage.sprite = sprite;
            }
        }
    }
}
