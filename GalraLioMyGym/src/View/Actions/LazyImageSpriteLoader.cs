/*
 * Shows a lazily loaded sprite in an Image while the object is active and puts the Image's
 * original sprite back when it is disabled, optionally unloading the loaded resource. Start marks
 * the component as started and makes the first load. OnEnable reloads only after Start has run, so
 * the first activation does not load twice. TryLoad uses an already loaded resource at once, or
 * asks for an async load whose callback drops the result if the object has gone inactive in the
 * meantime.
 */
using GalraLio.MyGym.Core.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Actions
{
    public class LazyImageSpriteLoader : MonoBehaviour
    {
        [SerializeField]
        protected LazyLoadSprite lazyLoadSprite;
        [SerializeField]
        protected Image targetImage;
        [SerializeField]
        protected bool unloadOnDisable;

        /// <summary>
        /// OnEnable runs before Start on the first activation, so this flag keeps OnEnable from
        /// loading until Start has made the first load.
        /// </summary>
        private bool wasStarted;
        private Sprite originalSprite;

        private void Start()
        {
            if (targetImage == null)
                return;

            wasStarted = true;
            TryLoad();
        }

        private void OnEnable()
        {
            if (targetImage == null)
                return;

            if (wasStarted)
                TryLoad();
        }

        private void OnDisable()
        {
            if (targetImage == null || !wasStarted)
                return;

            // Only restores when an original was captured, so the Image goes back to the sprite it
            // had before the first load.
            if (originalSprite != null)
                targetImage.sprite = originalSprite;

            if (unloadOnDisable)
                lazyLoadSprite.Unload();
        }

        private void TryLoad()
        {
            // Captured only once, on the first load, so later calls never record the loaded sprite
            // as the original.
            if (originalSprite == null)
                originalSprite = targetImage.sprite;

            // Loads only while the Image still shows its original sprite, so an Image that already
            // holds the loaded or another sprite is left alone.
            if (targetImage.sprite == originalSprite && lazyLoadSprite.IsValidResource)
            {
                Sprite sprite = lazyLoadSprite.Resource;
                if (sprite != null)
                {
                    OnLoadComplete(sprite);
                }
                else
                {
                    lazyLoadSprite.LoadAsync(this, OnLoadComplete);
                }
            }
        }

        private void OnLoadComplete(Sprite sprite)
        {
            // The async load can finish after OnDisable has restored the original sprite; the
            // activeInHierarchy check keeps a late result from overwriting it.
            if (sprite != null && gameObject.activeInHierarchy)
            {
                targetImage.sprite = sprite;
            }
        }
    }
}
