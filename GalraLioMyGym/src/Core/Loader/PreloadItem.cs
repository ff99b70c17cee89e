/*
 * Serializable description of one thing to preload, either a Resource or a Scene, found by a path
 * that the ResourceSelector attribute marks with UnityEngine.Object as its type. The constructor
 * sets every field. By default it allows scene activation, does not wait for the previous item and
 * does not delay startup.
 */
using System;
using GalraLio.MyGym.Core.Assets;

namespace GalraLio.MyGym.Core.Loader
{
    [Serializable]
    public class PreloadItem
    {
        public enum ItemType { Resource, Scene, }

        public ItemType itemType;

        [ResourceSelector(typeof(UnityEngine.Object))]
        public string resourcePath;

        public bool allowSceneActivation;
        public bool waitForPrevious;
        public bool delayStartupUntilLoaded;

        public PreloadItem(ItemType itemType, string resourcePath, bool allowSceneActivation = true, bool waitForPrevious = false, bool delayStartupUntilLoaded = false)
        {
            this.itemType = itemType;
            this.resourcePath = resourcePath;
            this.allowSceneActivation = allowSceneActivation;
            this.waitForPrevious = waitForPrevious;
            this.delayStartupUntilLoaded = delayStartupUntilLoaded;
        }
    }

}
