/*
 * Displays a wall icon, a floor icon or a combined wall-and-floor icon for a shop entry. Awake
 * binds three child groups, Floor_Item, Wall_Item and WallFloor_Item, to the structs that hold
 * their images. SetId looks up the sprite pair for an id in the shared wall/floor texture array.
 * SetSprites then shows the single group that matches which sprites are present. The Id setter
 * runs Awake first, so the groups are bound even when the id is set before Unity has called Awake.
 */
using GalraLio.MyGym.Core.Assets;
using static GalraLio.MyGym.View.PrefabResources.WallFloorTextures;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Shop
{
    [AddComponentMenu("Kingdom/View/UI/Shop/Shop Scroll View Item Wall Floor")]
    public class ShopScrollViewItemWallFloor : MonoBehaviour
    {
        /// <summary>
        /// These are structs, so SetRoot called on the fields updates them in place; binding a
        /// local copy would leave the fields unbound.
        /// </summary>
        private FloorOrWallItem floor;
        private FloorOrWallItem wall;
        private WallFloorItem wallFloor;

        public int Id
        {
            set
            {
                Awake();
                SetId(value);
            }
        }

        public void SetId(int id) {
            var walls = SingletonResource<GUICollections>.instance.wallFloorTextures.array;
            // The id indexes the array directly, so it must lie between 0 and the array length
            // minus one.
            var set = walls[id];
            SetSprites(set.wall, set.floor);
        }

        public void SetSprites(Sprite wallSprite, Sprite floorSprite) {
            // All three groups are hidden first, so if both sprites are null, nothing is shown.
            wall.visible = floor.visible = wallFloor.visible = false;
            if (wallSprite != null && floorSprite != null) {
                wallFloor.visible = true;
                wallFloor.imgWallIconSq.sprite = wallSprite;
                wallFloor.imgWallIconTall.sprite = wallSprite;
                // A square wall sprite, for example 128x128, shows the square image. Any other
                // shape, for example 128x256, shows the tall image under WallClipper instead.
                bool isSquare = wallSprite.rect.width == wallSprite.rect.height;
                wallFloor.imgWallIconTall.gameObject.SetActive(!isSquare);
                wallFloor.imgWallIconSq.gameObject.SetActive(isSquare);
                wallFloor.imgFloorIcon.sprite = floorSprite;
            }
            else
            {
                // With only one sprite present, the matching single-image group is shown; a wall
                // sprite takes precedence over a floor sprite.
                if (wallSprite != null)
                {
                    wall.visible = true;
                    wall.imgIcon.sprite = wallSprite;
                }
                else if (floorSprite != null)
                {
                    floor.visible = true;
                    floor.imgIcon.sprite = floorSprite;
                }
            }
        }

        void Awake()
        {
            floor.SetRoot(transform.Find("Floor_Item"));
            wall.SetRoot(transform.Find("Wall_Item"));
            wallFloor.SetRoot(transform.Find("WallFloor_Item"));
        }

        public void Show(bool show = true)
        {
            gameObject.SetActive(show);
        }

        /// <summary>
        /// Handle on a single-image group: root is the object that visible toggles, and imgIcon is
        /// its ImgIcon child image.
        /// </summary>
        public struct FloorOrWallItem
        {
            GameObject root;
            public Image imgIcon;

            public void SetRoot(Transform _root) {
                root = _root.gameObject;
                imgIcon = _root.Find("ImgIcon").GetComponent<Image>();
            }

            public bool visible
            {
                set
                {
                    root.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Handle on the combined group: one floor image and two wall images, a square one and a
        /// tall one, of which SetSprites activates exactly one.
        /// </summary>
        public struct WallFloorItem
        {
            GameObject root;
            public Image imgWallIconSq;
            public Image imgWallIconTall;
            public Image imgFloorIcon;

            public void SetRoot(Transform _root) {
                root = _root.gameObject;
                imgFloorIcon = _root.Find("ImgFloorIcon").GetComponent<Image>();
                imgWallIconTall = _root.Find("WallClipper/ImgWallIconTall").GetComponent<Image>();
                imgWallIconSq = _root.Find("ImgWallIconSq").GetComponent<Image>();
            }

            public bool visible {
                set {
                    root.gameObject.SetActive(value);
                }
            }
        }
    }
}
