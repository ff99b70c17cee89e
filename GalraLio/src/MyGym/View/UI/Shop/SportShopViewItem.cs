/*
 * One shop entry for an equipment piece or a resource, drawn through genericView aliases. A caller
 * sets lockInfo first, which toggles the locker and buy button and writes the lock description.
 * SetData then fills in the icon, name and stock, and SetBaseData reads the same lock info to pick
 * the currency icon and price text. While the entry is locked waiting on a cooldown, Update
 * redraws the remaining time and skip price each frame and raises onSetDirty once the timer runs
 * out.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Resources = UnityEngine.Resources;

namespace GalraLio.MyGym.View.UI.Shop
{
    public class SportShopViewItem : UIBaseViewListItem
    {
        public Action onSetDirty = () => { };

        /// <summary>
        /// SetBaseData and Update both read this, so lockInfo must be assigned before SetData.
        /// </summary>
        private SportItemLockInfo locker;

        private Animator animator;

        /// <summary>
        /// The new keyword hides the base class's onBuy; the buy button callback set in Awake
        /// invokes this one.
        /// </summary>
        public new UnityEvent onBuy = new Button.ButtonClickedEvent();

        public Transform buttonTransform
        {
            get { return genericView.GetTransform("buyButton"); }
        }

        public SportItemLockInfo lockInfo
        {
            set
            {
                locker = value;
                genericView.SetActive("locker", value.isLocked);
                // The buy button stays for an unlocked item, a cooldown lock (to pay the skip) and
                // a full storage lock; level and room locks hide it.
                genericView.SetActive("buyButton",
                    !value.isLocked ||
                    value.isLocked && value.lockType == SportItemLocktype.waitCooldown ||
                    value.isLocked && value.lockType == SportItemLocktype.fullStorage);
                switch (locker.lockType)
                {
                    case SportItemLocktype.userHaveSmallLevel:
                        // An unlockLevel of 12 gives "Will be available at level 12".
                        genericView.SetText("lockerDescription", "Will be available at level " + value.unlockLevel);
                        break;
                    case SportItemLocktype.fullStorage:
                        genericView.SetText("lockerDescription", "Storage is full");
                        break;
                    case SportItemLocktype.sportRoomLocked:
                        genericView.SetText("lockerDescription", "Sport room locked");
                        break;
                    // waitCooldown lands here with an empty text, which Update then fills in every
                    // frame.
                    default:
                        genericView.SetText("lockerDescription", string.Empty);
                        break;
                }
            }
        }

        protected void Update()
        {
            // Only a cooldown lock needs per-frame work; every other state returns at once.
            if (!locker.isLocked || locker.lockType != SportItemLocktype.waitCooldown) return;
            var text = PrintHelper.GetTimeString(locker.timer.timeSpan);
            genericView.SetText("lockerDescription", "Restock in:\n" + text);

            // The skip cost is recomputed from the seconds left, cast to int, so the shown price
            // follows the running timer.
            genericView.SetText("price", DynamicPrice.GetSkipCost((int)locker.timer.secondsToFinish).ToString());

            // This keeps firing every frame while the timer is at or below zero, until lockInfo is
            // replaced with one that is not waiting on cooldown.
            if (locker.timer.secondsToFinish <= 0f)
            {
                onSetDirty();
            }
        }

        protected new void Awake()
        {
            base.Awake();
            animator = GetComponent<Animator>();
            genericView.SetButtonCallback("swapInfoButton", SwitchInfoState);
            // The base class's buyButtonAlias is set to the same alias wired to onBuy below.
            buyButtonAlias = "buyButton";
            genericView.SetButtonCallback("buyButton", () =>
            {
                onBuy.Invoke();
            });

        }

        void SwitchInfoState()
        {
            // Each press flips the animator's InfoShowing flag between the two faces of the item.
            animator.SetBool("InfoShowing", !animator.GetBool("InfoShowing"));
        }

        public void SetData(SportShopEquipLogic equip)
        {
            SetBaseData(equip);
            var itemIconTransform = genericView.GetTransform("itemIcon");
            // Old children are destroyed first so repeated SetData calls do not stack models;
            // ToList copies the children before any are destroyed.
            itemIconTransform.Cast<Transform>().ToList().ForEach(child =>
            {
                Destroy(child.gameObject);
            });
            // The sprite is cleared so the 3D model is not drawn over an earlier sprite.
            genericView.SetSprite("itemIcon", null);
            var resource = Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + equip.equipData.meshPrefab);
            if (resource == null)
            {
                // With no prefab found, the method stops here and the name and cooldown texts keep
                // their earlier values.
                return;
            }
            var equipThreedModel = Instantiate(resource);
            equipThreedModel.SetActive(true);
            // Passing false keeps the prefab's own local position, rotation and scale relative to
            // the icon transform.
            equipThreedModel.transform.SetParent(itemIconTransform, false);
            genericView.SetText("name", equip.equipData.name);
            genericView.SetText("cooldownCountText", string.Empty);
        }

        public void SetData(SportShopResourceLogic resource)
        {
            SetBaseData(resource);
            var itemIconTransform = genericView.GetTransform("itemIcon");
            itemIconTransform.Cast<Transform>().ToList().ForEach(child =>
            {
                Destroy(child.gameObject);
            });
            // The resource id, cast to int, must be a valid index into the storage icon
            // collection.
            var equipmentIconKey = (int)resource.resourceData.id;
            var resourceTooltipIcon = SingletonResource<GUICollections>.instance.storageIcons
                .items[equipmentIconKey].sprite;
            genericView.SetSprite("itemIcon", resourceTooltipIcon);
            genericView.SetText("name", resource.resourceData.name);
            // The stock remaining is shown out of the stack size: stackSize 5 with count 2 gives
            // "3/5".
            genericView.SetText("cooldownCountText", string.Format("{0}/{1}", resource.currentCooldownStack.stackSize - resource.currentCooldownStack.count, resource.currentCooldownStack.stackSize));
        }

        private void SetBaseData(SportShopItemInfo item)
        {
            genericView.SetSprite("trainingTargetVisual", item.trainingResultSportsmanIcon);
            genericView.SetSprite("forTrainingVisual", item.forTrainingSportsmanIcon);

            // Bucks mark a cooldown skip and coins mark a normal purchase; other locks show
            // neither icon.
            genericView.SetActive("buyBucksIcon", locker.isLocked && locker.lockType == SportItemLocktype.waitCooldown);
            genericView.SetActive("buyCoinsIcon", !locker.isLocked);
            genericView.SetActive("price", !locker.isLocked || (locker.isLocked &&
                                                                (locker.lockType == SportItemLocktype.waitCooldown ||
                                                                 locker.lockType == SportItemLocktype.fullStorage)));
            // These three price cases exclude each other; level and room locks hide the price and
            // leave its text untouched.
            if (!locker.isLocked)
            {
                genericView.SetText("price", item.buyItemCost.valueString);
            }

            if (locker.isLocked && locker.lockType == SportItemLocktype.waitCooldown)
            {
                genericView.SetText("price", DynamicPrice.GetSkipCost((int)locker.timer.secondsToFinish).ToString());               
            }

            if (locker.isLocked && locker.lockType == SportItemLocktype.fullStorage)
            {
                genericView.SetText("price", "Open storage");
            }

            genericView.SetText("countAtStorageText", item.countAtStorage.ToString());
        }
    }
}
