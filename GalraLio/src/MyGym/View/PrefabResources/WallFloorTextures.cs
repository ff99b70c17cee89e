/*
 * Inspector-filled holder of sprites: three single sprites plus a reorderable array of wall and
 * floor pairs, with no behaviour of its own.
 */
namespace GalraLio.MyGym.View.PrefabResources
{
    using InspectorHelpers;
    using UnityEngine;

    [DisallowMultipleComponent]
    [AddComponentMenu ("Kingdom/View/Prefab Resources/Wall and Floor Textures")]
    public class WallFloorTextures : MonoBehaviour
    {
        /// <summary>
        /// One wall sprite matched with one floor sprite.
        /// </summary>
        [System.Serializable]
        public struct WallFloor
        {
            public Sprite wall;
            public Sprite floor;
        }

        public Sprite FloorOnly;
        public Sprite WallOnly;
        public Sprite FoorWallSet;

        [ReorderableList] public WallFloorTextures.WallFloor[] array;
    }
}
