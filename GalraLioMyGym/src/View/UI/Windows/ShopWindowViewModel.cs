/*
 * Drives the main shop window on top of the shared shop window base. It supplies four categories,
 * uses the default shop, and names the club as the room to customize. When categories are shown,
 * it finds the lowest wall price level, checks whether the player has reached it, and checks
 * whether any new floor or wall items exist. Decor is locked by player level, and the two sport
 * categories by the sport club room's expand level. While the component is enabled, a coroutine
 * asks each current item model to check for updates every half second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class ShopWindowViewModel : AbstractShopWindowViewModel
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get { return _playerProfile; }
            set
            {
                _playerProfile = value; 
                OnPropertyChanged("PlayerProfile");
            }
        }

        /// <summary>
        /// Recomputed on every read as the smallest level requirement among the default shop's
        /// decor items.
        /// </summary>
        [Binding]
        public int DecorUnblockLevel
        {
            get { return ShoppingProvider.DefaultShop.GetItems<DecorShopItem>().Min(item => item.Estate.levelRequirement); }
        }

        /// <summary>
        /// Each category property looks its model up in Categories by item type on every read;
        /// nothing is cached here.
        /// </summary>
        [Binding]
        public ShopCategoryViewModel EquipmentCategory
        {
            get { return Categories[ShopItemType.Equipment]; }
        }

        [Binding]
        public ShopCategoryViewModel DecorCategory
        {
            get { return Categories[ShopItemType.Decor]; }
        }

        [Binding]
        public ShopCategoryViewModel SportEquipmentCategory
        {
            get { return Categories[ShopItemType.SportEquipment]; }
        }

        [Binding]
        public ShopCategoryViewModel SportResourcesCategory
        {
            get { return Categories[ShopItemType.SportResources]; }
        }

        [Binding]
        public void ShowEquipment() => ShowCategory(EquipmentCategory);

        [Binding]
        public void ShowDecor() => ShowCategory(DecorCategory);

        [Binding]
        public void ShowSportResources() => ShowCategory(SportResourcesCategory);

        [Binding]
        public void ShowSportEquipment() => ShowCategory(SportEquipmentCategory);

        [Binding]
        public bool HasInteriorUpdates
        {
            get { return _hasInteriorUpdates; }
            set
            {
                if (_hasInteriorUpdates == value)
                {
                    return;
                }

                _hasInteriorUpdates = value;
                OnPropertyChanged("HasInteriorUpdates");
            }
        }

        [Binding]
        public int CustomizeStartLevel
        {
            get { return _customizeStartLevel; }
            set
            {
                if (_customizeStartLevel == value)
                {
                    return;
                }

                _customizeStartLevel = value;
                OnPropertyChanged("CustomizeStartLevel");
            }
        }

        protected override string Title
        {
            get { return "shopHeader"; }
        }

        protected override RoomType RoomToCustomize
        {
            get { return RoomType.Club; }
        }

        protected override Logic.Shop.Facade.Shop Shop
        {
            get { return ShoppingProvider.DefaultShop; }
        }

        /// <summary>
        /// CustomizeStartLevel is set before IsCustomizeAvailable is computed from it. If the
        /// cheapest wall needs level 5, a level-4 player gets false and a level-5 player gets true.
        /// Only new items in the Floor or Walls categories count as interior updates.
        /// </summary>
        protected override void OnShowCategories()
        {
            CustomizeStartLevel = ShoppingProvider.DefaultShop.GetItems<WallShopItem>().Min(item => item.Price.Level);
            IsCustomizeAvailable = PlayerProfile.level >= CustomizeStartLevel;
            HasInteriorUpdates = ShoppingProvider.GetNew().Any(type => type.category == ShopItemType.Floor ||
                                                                       type.category == ShopItemType.Walls);
        }

        /// <summary>
        /// Only decor and the two sport categories are changed; every other category keeps its lock
        /// state. Decor unlocks once the player's level reaches DecorUnblockLevel. The sport
        /// categories stay locked until the sport club room's expand level is above 0.
        /// </summary>
        protected override void UpdateLock(ShopCategoryViewModel category)
        {
            switch (category.Type)
            {
                case ShopItemType.Decor:
                    category.IsLocked = DecorUnblockLevel > PlayerProfile.level;
                    break;
                case ShopItemType.SportEquipment:
                case ShopItemType.SportResources:
                    category.IsLocked = RoomManager.Get<SportClubRoom>().ExpandLevel <= 0;
                    break;
            }
        }

        /// <summary>
        /// Stops the loop and clears the handle, so the next OnEnable starts exactly one new loop.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
                _updateCoroutine = null;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The handle is kept so OnDisable can stop this exact coroutine.
            _updateCoroutine = StartCoroutine(UpdateCurrentItems());
        }

        /// <summary>
        /// Runs until it is stopped. Each pass calls CheckForUpdate on every model in CurrentItems
        /// and then waits 0.5 seconds of scaled time.
        /// </summary>
        IEnumerator UpdateCurrentItems()
        {
            while (true)
            {
                foreach (var model in CurrentItems)
                {
                    model.CheckForUpdate();
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Built on the first read and reused afterwards, so every read returns the same four
        /// category instances.
        /// </summary>
        protected override IEnumerable<ShopCategoryViewModel> CategoryModels
        {
            get
            {
                return _categoryModels = _categoryModels ?? new ShopCategoryViewModel[]
                {
                    new EquipmentCategory(),
                    new DecorCategory(),
                    new SportEquipmentCategory(),
                    new SportResourcesCategory()
                };
            }
        }

        IEnumerable<ShopCategoryViewModel> _categoryModels;
        ILogicPlayerProfile _playerProfile;
        bool _hasInteriorUpdates;
        int _customizeStartLevel;
        Coroutine _updateCoroutine;
    }
}
