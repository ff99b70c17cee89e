/*
 * Shows a shop hint while a selected visitor's quest needs equipment the player owns none of, and
 * hides it otherwise. On each visitor selection the objectives are scanned, and the first exercise
 * equipment with a zero count becomes the remembered estate. Init replaces the 3D preview under
 * modelAnchor with that estate's mesh prefab, taken from the default shop's estate item. A click
 * opens the shop on the equipment category, focused on the remembered estate. Subscribe and
 * Unsubscribe pair the static selection event with the window-opened signal, and opening any
 * window hides the hint.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class ShopSmartHintButton : SmartHintButton
    {
        #region Fields
        [SerializeField, EditorAssigned] private Transform modelAnchor;

        /// <summary>
        /// The single model instance under modelAnchor; Init destroys it before building a new one,
        /// so previews never pile up.
        /// </summary>
        private GameObject preview;
        /// <summary>
        /// Equipment picked by the last visitor selection; it is not reset when the hint hides, so
        /// OnClick and Init use the last value found.
        /// </summary>
        private EstateType estate;
        #endregion

        #region Injects
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject] public WindowOpened WindowOpened { get; set; }
        #endregion

        #region Protected
        [UsedImplicitly]
        public override void OnClick()
        {
            WindowWithOptionsRequest.Dispatch(WindowTypes.Shop, new ShopWindowOptions
            {
                Category = ShopItemType.Equipment,
                ShowEstateType = estate
            });
        }
        
        protected override void Subscribe()
        {
            Core.EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnPersonSelected;
            // The null-conditional skips the listener when the signal was not injected, and
            // Unsubscribe mirrors it.
            WindowOpened?.AddListener(OnWindowOpened);
        }
        
        private void OnWindowOpened(WindowTypes windowTypes)
        {
            TryHide();
        }

        protected override void Init()
        {
            if (preview != null)
            {
                Destroy(preview);
            }
            
            // Items are matched by estate id; if the default shop has none, Init returns after the
            // old preview was already destroyed, leaving the anchor empty.
            EstateShopItem estateItem = ShoppingProvider.DefaultShop.GetItems<EstateShopItem>()
                .FirstOrDefault(item => item.Estate.id == estate.id);

            if (estateItem == null)
            {
                return;
            }

            // The path is the fixed folder prefix plus the item's MeshPrefab name, resolved
            // through Resources.
            var modelPrefab = Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + estateItem.MeshPrefab);
            preview = Instantiate(modelPrefab, modelAnchor, false);
            preview.ColorMaterials(Color.white);
        }

        protected override void Unsubscribe()
        {
            Core.EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnPersonSelected;
            WindowOpened?.RemoveListener(OnWindowOpened);
        }

        private void OnPersonSelected(Person person, bool selected, bool focus)
        {
            // Selecting a non-visitor, or deselecting anyone, hides the hint.
            if (!(person is PersonVisitor visitor) || !selected)
            {
                TryHide();
                return;
            }

            var equipments = visitor.visitorQuest?.Objectives;
            if (equipments == null)
            {
                TryHide();
                return;
            }

            // The first objective whose equipment count is zero wins: with objectives [bench owned
            // 2, treadmill owned 0] the treadmill is shown. Objectives without an exercise or
            // equipment are skipped. If every equipment is owned, the loop ends without calling
            // TryShow or TryHide.
            foreach (var objective in equipments)
            {
                var equipment = objective?.Exercise?.equipment;
                        
                if (equipment == null)
                {
                    continue;
                }
                        
                if (EquipmentManager.GetEquipmentsCount(equipment.id) == 0)
                {
                    estate = equipment;
                    TryShow();
                    return;
                }
            }
        }
        
        #endregion
    }
}
