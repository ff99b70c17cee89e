/*
 * Runs the sport shop window: it fills the view from the logic facade's trainer or resource
 * arrays, depending on the active tab, and sends item clicks back to the logic to buy an item or
 * break its cooldown lock. UpdateView sets one of currentShopResources and currentShopEquips and
 * clears the other. OnBuyItem then uses whichever is null to decide which array the clicked index
 * refers to. Handlers for sportsman type changes and character births are attached when the window
 * shows and detached when it hides, so those events refresh the list only while it is open.
 * Opening from the city depends on the logic's feature flag.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI.Shop;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Shop")]
    [DisallowMultipleComponent]
    public class PresentationSportShop : BasePresenter<PresentationSportShop, LogicSportShop>
    {
        /// <summary>
        /// Filled from logic.shopResources when any tab other than 1 is active, and null while tab
        /// 1 is shown; OnBuyItem takes null here to mean the trainers tab.
        /// </summary>
        private SportShopResourceLogic[] currentShopResources;
        /// <summary>
        /// Filled from logic.shopTrainers when tab 1 is active and null otherwise; OnBuyItem
        /// indexes it by the view item's idx, so it must match the last refresh.
        /// </summary>
        private SportShopEquipLogic[] currentShopEquips;

        private SportShopView view
        {
            get { return gui.sportShop; }
        }

        public override void Subscribe(LogicSportShop logicShop)
        {
            base.Subscribe(logicShop);
            logic.onRoomSizeUpdated += OnRoomUpdated;
        }


        protected override void Start()
        {
            base.Start();

            // Any tab switch rebuilds the list, because the active tab decides which array fills
            // the view.
            gui.sportShop.onTabSwitchedCallback += (a) =>
            {
                UpdateView();
            };

            gui.sportShop.OnUpdateContentOnShow_Callback += UpdateView;
            gui.sportShop.OnItemSelected_Callback += OnBuyItem;
            gui.sportShop.onSetDirty += UpdateView;
            gui.sportShop.OnHide_Callback += OnWindowHide;
            view.onShowByCityClick += OnShowByCityClick;
            // These static handlers are added on every show and removed by the matching hide
            // handler below; without that pairing, one event would trigger UpdateView more than
            // once.
            view.OnShow_Callback += () =>
            {
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += SportsmanTypeChangedEventOnEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += CharacterBirthEventOnEvent;
            };
            view.OnHide_Callback += () =>
            {
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= SportsmanTypeChangedEventOnEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= CharacterBirthEventOnEvent;
            };
        }

        private void CharacterBirthEventOnEvent(Person person, bool restored, CharacterDestination destination)
        {
            // Restored characters are ignored; only a sportsman born with restored false triggers
            // a refresh.
            if (person is PersonSportsman && !restored) UpdateView();
        }

        private void SportsmanTypeChangedEventOnEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
        {
            UpdateView();
        }

        private void OnRoomUpdated(string roomName, Data.Room.RoomData roomData, Data.Room.IRoomSetupDataInfo roomSetupData)
        {
        }


        private void OnShowByCityClick()
        {
            if (logic.canUseMyFeature)
            {
                view.Show();
            }
            else
            {
                // Without the feature the shop window stays closed and a custom confirm message is
                // shown instead.
                gui.confirmWnd.OnCustom("Sport Items Shop", "Available with Sport Club.", null);
            }
        }

        private void OnWindowHide()
        {
            // The remembered equipment is deselected through the provider by its id before it is
            // forgotten, so the selection does not outlive the closed window.
            if (selectedEquipment != null)
                equipmentInteractionProvider.DeselectEquipmentIfSelectedRequest(selectedEquipment.id);

            selectedEquipment = null;
        }

        private Data.Estate.Info.IEquipmentInfo selectedEquipment;

        private void OnEquipmentSelected(int id, Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            // Only locked equipment of the Sport subtype is remembered; anything else leaves
            // selectedEquipment unchanged and opens nothing.
            if (equipmentInfo.estateType.itemType != Data.Estate.EstateType.Subtype.Sport || !equipmentInfo.isLocked)
                return;

            selectedEquipment = equipmentInfo;
            view.ShowTrainersTab();
        }

        private void OnEquipmentDeselected(int id)
        {
            // The window is hidden only if equipment was remembered by OnEquipmentSelected.
            if (selectedEquipment == null)
                return;

            selectedEquipment = null;
            view.Hide();
        }

        #region Buying

        /// <summary>
        /// The index refers to whichever array the last UpdateView filled; for example, idx 2 on
        /// tab 1 means currentShopEquips[2].
        /// </summary>
        private void OnBuyItem(SportShopViewItem viewItem)
        {
            int idx = viewItem.idx;

            if (currentShopResources == null)
            {
                var equip = currentShopEquips[idx];
                var ls = logic.GetLockState(equip);

                // A full-storage lock opens the storage window instead of buying, a cooldown lock
                // tries to break the locker and refreshes on success, and any other state attempts
                // the purchase.
                if (ls.isLocked && ls.lockType == SportItemLocktype.fullStorage)
                {
                    gui.storage.Show();
                }
                else if (ls.isLocked && ls.lockType == SportItemLocktype.waitCooldown)
                {
                    logic.TryBreakLocker(equip, ls, UpdateView, blockBreakError => { Debug.LogErrorFormat("Can't break blocker at item [{0}], error: {1}", equip.ToString(), blockBreakError); });
                }
                else
                {
                    // A successful trainer purchase hides the window, while a resource purchase
                    // below only refreshes the list.
                    logic.TryBuy(equip, view.Hide, s => { Debug.LogErrorFormat("Can't buy [{0}] item, error: {1}", equip.ToString(), s); });
                }
            }
            else
            {
                var res = currentShopResources[idx];
                var ls = logic.GetLockState(res);

                if (ls.isLocked && ls.lockType == SportItemLocktype.fullStorage)
                {
                    gui.storage.Show();
                }
                else if (ls.isLocked && ls.lockType == SportItemLocktype.waitCooldown)
                {
                    logic.TryBreakLocker(res, ls, UpdateView, blockBreakError => { Debug.LogErrorFormat("Can't break blocker at item [{0}], error: {1}", res.ToString(), blockBreakError); });
                }
                else
                {
                    logic.TryBuy(res, UpdateView, s => { Debug.LogErrorFormat("Can't buy [{0}] item, error: {1}", res.ToString(), s); });
                }
            }
        }

        #endregion

        #region Update

        private void UpdateView()
        {
            // Tab index 1 shows trainers; every other tab index shows resources.
            if (gui.sportShop.activeTab == 1)
            {
                currentShopResources = null;
                currentShopEquips = logic.shopTrainers;

                // The view is resized first so that view[i] exists for every i from 0 to Length-1.
                view.UpdateItemsCount(currentShopEquips.Length);

                for (int i = 0; i < currentShopEquips.Length; i++)
                {
                    // Storing i lets OnBuyItem map a click back to the same array element.
                    view[i].idx = i;
                    view[i].lockInfo = logic.GetLockState(currentShopEquips[i]);
                    view[i].SetData(currentShopEquips[i]);
                }
            }
            else
            {
                currentShopResources = logic.shopResources;
                currentShopEquips = null;

                view.UpdateItemsCount(currentShopResources.Length);

                for (int i = 0; i < currentShopResources.Length; i++)
                {
                    view[i].idx = i;
                    view[i].lockInfo = logic.GetLockState(currentShopResources[i]);
                    view[i].SetData(currentShopResources[i]);
                }
            }
        }

        #endregion
    }
}
