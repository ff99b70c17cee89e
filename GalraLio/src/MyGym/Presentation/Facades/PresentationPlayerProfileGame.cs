/*
 * Game player profile presenter that links the profile's storage to a PresentationStorage helper,
 * opens storage-upgrade windows, fills the level-up window and offers the rate-us prompt.
 * Subscribe must run before Start, because Start and OnDestroy use the storage helper that
 * Subscribe creates. A level-up bridge event fills gui.levelUp in two steps: it first sums the
 * item count, then each Push method writes its slots from a running offset and returns how many
 * slots it used. Closing the level-up window checks whether to show rate-us, and the rate-us
 * button opens the store page and records the rating.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BridgeBinder;

using JetBrains.Annotations;

using strange.extensions.context.api;
using strange.extensions.injector.api;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Components;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.UI.Shop;

using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Player Profile Game")]
    public class PresentationPlayerProfileGame : PresentationPlayerProfileBase
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public IStoreUrlProvider StoreUrlProvider { get; set; }

        #region Implementation of Treenked Counters
        /// <summary>
        /// Overrides the base null so the storage-full handling and the upgrade window can read
        /// capacity and costs from the logic.
        /// </summary>
        public override IStorage storage { get { return logic.Storage; } }

        #endregion Implementation of Treenked Counters

        public Holder storageOverheadIcon;

        private PresentationStorage storagePresenter;

        public override void Subscribe(ILogicPlayerProfile playerProfile)
        {
            base.Subscribe(playerProfile);
            // storageOverheadIcon is passed by ref, so the helper can reassign the serialized
            // field itself.
            storagePresenter = new PresentationStorage(logic.storage, this, ref storageOverheadIcon);
            // The logic storage keeps a link back to this helper, and the container binder then
            // injects the helper's dependencies.
            logic.storage.presenter = storagePresenter;
           Binder.injector.Inject(storagePresenter, false);
        }

        #region MonoBehaviour

        [UsedImplicitly]
        [BindBridgeEvent("onLevelUpEvent")]
        private void OnLevelUpEvent(int level)
        {
            // Calls this class's own private OnLevelUp, which fills the level-up window; the base
            // OnLevelUp, fed by the logic event, raises onLevelUp and plays the sound.
            OnLevelUp(level);
        }

        [UsedImplicitly]
        [BindBridgeEvent("onPostLoadEvent")]
        private void OnPostLoadEvent()
        {
            gui.hud.RequestUpdateHUD();
        }

        [UsedImplicitly]
        [BindBridgeEvent("onNotEnoughMoneyEvent")]
        private void OnNotEnoughMoneyEvent(Cost price, bool spendBucksIfNecessary)
        {
            gui.NeedMoneyMsg(price, spendBucksIfNecessary);
        }

        protected override void Start()
        {
            base.Start();
            gui.windows.OnWindowCloseEvent += OnWindowClose;
            gui.rateUs.btnRateUs.onClick.AddListener(OnRateUsClick);
            // storagePresenter is created in Subscribe, so this line throws if Subscribe has not
            // run.
            storagePresenter.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // gui and its windows are checked here, but storagePresenter.Destroy below still
            // relies on Subscribe having run.
            if (gui != null && gui.windows!=null)
            {
                gui.windows.OnWindowCloseEvent -= OnWindowClose;
            }
            storagePresenter.Destroy();
        }
        #endregion MonoBehaviour

        public override void WarnStorageIsFull(bool showWarningFirst)
        {
            // With showWarningFirst, the confirm window shows the shortage message and opens the
            // upgrade window only when the player confirms; otherwise the upgrade window opens at
            // once.
            if (showWarningFirst)
            {
                gui.confirmWnd.OnStorageNotEnough();
                gui.confirmWnd.OnConfirm = ShowUpgradeStorageWindow;
            }
            else
            {
                ShowUpgradeStorageWindow();
            }
        }

        private void ShowUpgradeStorageWindow()
        {
            // When the storage reports that no further upgrade is possible, no window opens and
            // only an error is logged.
            if (!storage.canUpgrade)
            {
                Debug.LogError("PresentationStorage : upgrade not available");
                return;
            }

            // Builds a buy window priced at capacityUpgradeCost, with storage.BuyNextUpgrade as
            // its purchase action.
            var upgradeWindow = PresentationBuyHelper.BuyWithResources(gui, this, storage.capacityUpgradeCost, storage.BuyNextUpgrade);
            upgradeWindow.header = Data.Loc.Get("storageExpandHeader");
            var headerView = upgradeWindow.IsolateHeader("expandStorage");
            headerView.SetText("from", storage.capacity.ToString());
            headerView.SetText("to", storage.capacityNext.ToString());
            // diff is capacityNext minus capacity with a plus sign, so a capacity of 50 and a next
            // capacity of 75 show "+25".
            headerView.SetText("diff", "+" + (storage.capacityNext - storage.capacity));
            headerView.SetText("description", Data.Loc.Get("storageExpandIncreaseCap"));
            upgradeWindow.actionButtonPrefixText = Data.Loc.Get("idUpgrade");

            // Room activation stays off while the camera moves and is turned back on in the move's
            // completion callback.
            clubInteractionProvider.AllowRoomsActivation(false);
            CameraController.instance.AutoMoveTo(-3.6f, 0.2f,
                obj => 
                    clubInteractionProvider.AllowRoomsActivation(true));
        }

        private void OnLevelUp(int level)
        {
            gui.levelUp.Level = level;
            gui.levelUp.Show();

            var equipmentsUnlocked = GetUnlockedEquipment();
            var wallFloorUnlocked = GetUnlockedWallFloor();

            // Every slot must exist before the Push calls index gui.levelUp.items, so the count is
            // summed from the same sources the Push methods use. For example, 2 equipment, 1
            // wall/floor item, a capacity notice, an expand notice, 1 resource and coins give
            // 2+1+1+1+1+1 = 7 slots.
            int itemsCount = equipmentsUnlocked.Count + wallFloorUnlocked.Count;
            itemsCount += NotifyAboutCapacity();
            itemsCount += NotificationAboutExpand();
            itemsCount += logic.levelUpReward.resources.Count;
            itemsCount += 1; //adding coins

            gui.levelUp.UpdateItemsCount(itemsCount);

            int offsetIdx = 0;

            // Each Push writes from offsetIdx and returns the slots it used, which fixes the order
            // coins, equipment, wall/floor, capacity, expand, resources; in the example above they
            // land at 0, 1-2, 3, 4, 5 and 6.
            offsetIdx += PushCoins(offsetIdx, this.logic.levelUpReward.value);
            offsetIdx += PushEquipsToUnlocksView(offsetIdx, equipmentsUnlocked);
            offsetIdx += PushWallFloorToUnlocksView(wallFloorUnlocked, offsetIdx);
            offsetIdx += PushCapacityUnlock(offsetIdx);
            offsetIdx += PushExpandUnlock(offsetIdx);
            offsetIdx += PushResources(offsetIdx);
            
        }

        private int NotifyAboutCapacity()
        {
            // Returns 1 for every level up to and including 3, so the capacity notice is counted
            // and shown only at those levels.
            if (logic.level <= 3)
            {
                return 1;
            }
            return 0;
        }

        private int NotificationAboutExpand()
        {
            // True when any expand table entry for the room named "Club" unlocks at exactly the
            // current level.
            var expandsAtLevel = DataTables.instance.expand.Any(x => x.Key.roomName == "Club" && x.Value.unlockLevel == logic.level);
            return (expandsAtLevel) ? 1 : 0;
        }

        private List<EstateType> GetUnlockedEquipment()
        {
            var estateTypes = DataTables.instance.estateTypes;
            var equipmentUnlockedAtLevel = new List<EstateType>();

            foreach (var pair in estateTypes)
            {
                // Exact equality keeps only the items that unlock at this level, not items from
                // earlier levels.
                if (pair.Value.levelRequirement == logic.level)
                {
                    equipmentUnlockedAtLevel.Add(pair.Value);
                }
            }
            return equipmentUnlockedAtLevel;
        }

        private List<WallFloorShopItem> GetUnlockedWallFloor()
        {
            var wallfloorShopItems = DataTables.instance.wallFloorShopItems;
            var wallFloorUnlockedAtLevel = new List<WallFloorShopItem>();

            foreach (var pair in wallfloorShopItems)
            {
                // Uses the same exact-level match, on the item's price level.
                if (pair.Value.price.level == logic.level)
                {
                    wallFloorUnlockedAtLevel.Add(pair.Value);
                }
            }
            return wallFloorUnlockedAtLevel;
        }

        private int PushCoins(int offsetIdx, int count)
        {
            if (count > 0)
            {
                var coinsItem = gui.levelUp.items[offsetIdx];
                coinsItem.coins = count;
            }

            // A zero or negative coin reward writes nothing and uses no slot.
            return count > 0 ? 1 : 0;
        }

        private int PushEquipsToUnlocksView(int offsetIdx, List<EstateType> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                EstateType estateType = list[i];
                // The slot is used even when no shop row is found, so the slots still line up with
                // the count from OnLevelUp.
                var item = gui.levelUp.items[i + offsetIdx];

                DataRow data = null;

                if (estateType.itemType == EstateType.Subtype.Equipment)
                {
                    // Only the Equipment and Decor subtypes are looked up; any other subtype
                    // leaves the slot's prefab unset.
                    data = DataTables.instance.equipmentShop.Where(x => x.id == estateType.id).FirstOrDefault();
                }
                else if (estateType.itemType == EstateType.Subtype.Decor)
                {
                    data = DataTables.instance.decorShop.Where(x => x.id == estateType.id).FirstOrDefault();
                }

                if (data != null)
                {
                    // A row without mesh_prefab gives an empty name, which Load3dPrefab logs as an
                    // error.
                    item.prefabName = data.GetString("mesh_prefab", String.Empty);
                }
            }
            return list.Count;
        }

        private int PushWallFloorToUnlocksView(List<WallFloorShopItem> list, int offsetIdx)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var floor = list[i];
                var item = gui.levelUp.items[i + offsetIdx];
                // The slot receives the shop item's id as its wall/floor index.
                item.wallFloorIdx = floor.id;
            }

            return list.Count;
        }

        private int PushCapacityUnlock(int offsetIdx)
        {
            // NotifyAboutCapacity is called again so that this slot decision matches the count
            // added in OnLevelUp.
            if (NotifyAboutCapacity() > 0)
            {
                var item = gui.levelUp.items[offsetIdx];
                item.capacityOn = true;
            }

            return NotifyAboutCapacity();
        }

        private int PushExpandUnlock(int offsetIdx)
        {
            if (NotificationAboutExpand() > 0)
            {
                var item = gui.levelUp.items[offsetIdx];
                item.expandOn = true;
                return 1;
            }

            return 0;
        }

        private int PushResources(int offsetIdx)
        {
            var resources = logic.levelUpReward.resources;
            if (resources.Count > 0)
            {
                int i = 0;
                foreach (var pair in resources)
                {
                    var item = gui.levelUp.items[offsetIdx + i];
                    // Each resource gets one slot that shows the sprite found by its key, with a
                    // count of 1.
                    item.SetResource(SingletonResource<GUICollections>.instance.GetSprite(pair.Key), 1);
                    i++;
                }

                return logic.levelUpReward.resources.Count;
            }

            return 0;
        }

        private void OnWindowClose(View.UI.WindowType type)
        {
            // Only closing the level-up window leads to the rate-us check.
            if(type is View.UI.WindowTypes.LevelUp)
            {
                ShowRateUs();
            }
        }

        private void ShowRateUs()
        {
            var balanceData = DataTables.instance.balanceData;

            // All three conditions must hold: the level is at or above the balance threshold, no
            // tutorial is running, and the player has not rated before.
            if (playerProfileInteractionProvider.level >= balanceData.Constants.showRateUsLevel
                && logic.isAnyTutorial == false && !logic.alreadyRateUs)
            {
                gui.rateUs.Show();
            }
        }

        private void OnRateUsClick()
        {
            Application.OpenURL(StoreUrlProvider.StoreUrl);
            PersistentCore.instance.Analytics.GameEvent("RateUS");
            gui.windows.OnShowDefault();

            // Setting this stops ShowRateUs from showing the prompt again after this click.
            logic.alreadyRateUs = true;
        }
    }
}
