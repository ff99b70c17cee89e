/*
 * A level-up reward slot that shows one kind of content at a time: coins, a resource icon with a
 * count, a 3D equipment model, a wall/floor preview, or an expand or capacity marker. Each setter
 * calls HideAll first, so the last value written decides what the slot shows. The fixed children
 * are found by name in Awake. The 3D model and the wall/floor preview are created on first use and
 * parented to the slot.
 */
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Shop;

using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

using GalraLio.MyGym.Core.Assets;

namespace GalraLio.MyGym.View.UI
{
    public class LevelUpUnlockItem : UIBaseViewListItem
    {
        #region Design variables

        public GameObject wallFloorItemPrefab;

        #endregion Design variables

        public string prefabName { set { HideAll(); Load3dPrefab(value); } }
        public int wallFloorIdx { set { HideAll(); SetWallFloor(value); } }
        /// <summary>
        /// Setting false leaves the slot empty, because HideAll has already cleared everything.
        /// </summary>
        public bool expandOn { set { HideAll(); expand.SetActive(value); } }
        public bool capacityOn { set { HideAll(); capacity.SetActive(value); } }
        public int coins { set { HideAll(); SetCoins(value); } }

        /// <summary>Shows a plain icon (e.g. of unlocked equipment) in the resource slot, with no count.</summary>
        public Sprite Icon
        {
            set
            {
                HideAll();
                resourcesGO.SetActive(true);
                resourcesGO.GetComponent<Image>().sprite = value;
                resourcesGO.transform.GetComponentInChildren<Text>().text = string.Empty;
            }
        }

        /// <summary>
        /// Shows an unlocked wall or floor; the item loads its own sprite, which is set once loaded.
        /// </summary>
        public async void EnableAsInteriorItem(Logic.Shop.Items.InteriorShopItem item)
        {
            HideAll();
            ShowWallFloorItem();
            // The wall/floor preview is already visible before the sprite arrives; a WallShopItem
            // fills the wall image, and any other interior item fills the floor image.
            var sprite = await item.GetSprite();
            if (item is Logic.Shop.Items.WallShopItem)
                wallFloor.SetSprites(sprite, null);
            else
                wallFloor.SetSprites(null, sprite);
        }

        private GameObject expand;
        private GameObject capacity;
        private GameObject item3d;

        private GameObject itemWallFloor;
        private ShopScrollViewItemWallFloor wallFloor;
        private WallFloorTextures wallFloorTextures;

        private GameObject coinsGO;
        private GameObject resourcesGO;

        private void Awake()
        {
            // Children named Expand, Capacity, Coins and Resources must exist, or Find returns
            // null and .gameObject throws.
            expand = transform.Find("Expand").gameObject;
            capacity = transform.Find("Capacity").gameObject;

            coinsGO = transform.Find("Coins").gameObject;
            resourcesGO = transform.Find("Resources").gameObject;
        }

        private void HideAll()
        {
            expand.SetActive(false);
            capacity.SetActive(false);
            coinsGO.SetActive(false);
            resourcesGO.SetActive(false);

            // The lazily created children may not exist yet, hence the null checks.
            if (item3d != null)
                item3d.SetActive(false);

            if (itemWallFloor != null)
                itemWallFloor.SetActive(false);
        }

        private void SetCoins(int value)
        {
            coinsGO.SetActive(true);

            var uiText = coinsGO.transform.Find("CoinsTxt").GetComponent<Text>();
            // Shows the value with a plus sign, so 150 becomes "+150".
            uiText.text = "+" + value;
        }

        public void SetResource(Sprite icon, int count)
        {
            HideAll();
            resourcesGO.SetActive(true);
            var image = resourcesGO.GetComponent<Image>();
            image.sprite = icon;

            var uiText = resourcesGO.transform.GetComponentInChildren<Text>();
            uiText.text = "+" + count;
        }

        private void SetWallFloor(int idx)
        {
            ShowWallFloorItem();

            // Indexes wallFloorTextures.array with the shop id. A missing table or an index
            // outside 0 to Length-1 only logs an error and leaves the preview's sprites unchanged.
            if (wallFloorTextures != null)
            {
                var floors = wallFloorTextures.array;
                if (idx >= 0 && idx < floors.Length)
                {
                    var item = floors[idx];

                    wallFloor.SetSprites(item.wall, item.floor);
                }
                else
                {
                    Debug.LogError("LevelUpUnlock WallFloor index out of range");
                }
            }
            else
            {
                Debug.LogError("Can't set wallFloor item for LevelUpUnlock");
            }
        }

        private void ShowWallFloorItem()
        {
            // Created once and reused; later calls only reactivate it.
            if (itemWallFloor == null)
            {
                itemWallFloor = Instantiate(wallFloorItemPrefab);
                itemWallFloor.transform.SetParent(transform, false);
                itemWallFloor.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                itemWallFloor.name = "WallFloor";

                wallFloor = itemWallFloor.GetComponent<ShopScrollViewItemWallFloor>();
            }

            itemWallFloor.SetActive(true);
        }

        private void Load3dPrefab(string itemPrefab)
        {
            if (itemPrefab.Length > 0)
            {
                // Models load by name from the UI/EquipmentUI3dPrefabs resources folder; an
                // unknown name logs an error and keeps the previous model.
                var prefab = Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + itemPrefab);

                if (prefab == null)
                {
                    Debug.LogError("LevelUpUnlockItem : can't load prefab from resources");
                    return;
                }

                if (item3d != null)
                {
                    // The previous model is destroyed, so only one model stays under the slot.
                    Destroy(item3d);
                }

                item3d = Instantiate(prefab);
                item3d.SetActive(true);
                item3d.transform.SetParent(transform, false);
                item3d.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            }
            else
            {
                Debug.LogError("LevelUpUnlockItem : no prefab name");
            }
        }
    }
}
