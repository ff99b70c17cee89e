/*
 * Drives the gym customization window: it exposes bindable state for tabs, shop and brush panels,
 * the drag hint, the active sprite and help, and it owns the current customization mode. Setting
 * CurrentTab cleans up the old mode, creates a new one for the chosen type, injects it through the
 * binder and then starts it. The running mode calls back into this view model to replace the item
 * pool, switch panels and turn selection on or off. Screen taps and item purchases arrive as
 * signals that are subscribed in Start and removed in OnDestroy. Taps are forwarded to the current
 * mode, and purchases refresh the visible pool.
 */
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.Inputs;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Shared.Views.UI;
using UnityEngine;
using UnityWeld.Binding;


namespace GalraLio.MyGym.View.UI.Windows.Customize {
    [Binding]
    public class GymCustomizeViewModel : WindowViewModel {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public UserTappedOnScreen UserTappedScreen { get; set; }

        [Inject]
        public ItemBought ItemBought { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public ISelector Selector { get; set; }

        /// <summary>
        /// Template list that Awake hides; UpdatePool clones it and never shows the template
        /// itself.
        /// </summary>
        [CanBeNull]
        [EditorAssigned]
        [SerializeField]
        private PooledScrollRect poolPreset;

        /// <summary>
        /// Live clone made by UpdatePool, replaced rather than reused on each call.
        /// </summary>
        private PooledScrollRect pool;

        private bool showBrush;

        public RoomType Room {
            get => room;
            set {
                if (room == value) return;
                room = value;
                OnPropertyChanged();
            }
        }

        public Logic.Shop.Facade.Shop Shop {
            get => shop;
            set {
                if (Equals(shop, value)) return;
                shop = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Besides its own change, the setter raises CurrentTab, IsCustomizingWalls and
        /// IsCustomizingFloors, because those bindings read their values from the mode.
        /// </summary>
        [Binding]
        private GymCustomizationMode CurrentMode {
            get => currentMode;
            set {
                if (Equals(currentMode, value)) return;
                currentMode = value;
                OnPropertyChanged("CurrentTab");
                OnPropertyChanged("IsCustomizingWalls");
                OnPropertyChanged("IsCustomizingFloors");
                OnPropertyChanged();
            }
        }

        [Binding]
        public int CurrentTab {
            // The tab index is the numeric value of the mode's type enum, so before any tab is
            // chosen it reports the NullMode value, Error.
            get => (int) CurrentMode.Type;
            set {
                // The order matters: the old mode is cleaned up first, and the new one is injected
                // before Start so its [Inject] properties are filled when Start reads them.
                if (CurrentTab == value) return;

                CurrentMode?.CleanUp();
                CurrentMode = CreateModeByType((GymCustomizationType) value);
                Binder.injector.Inject(CurrentMode);
                CurrentMode.Start();
                OnPropertyChanged();
            }
        }

        private bool showShop = true;

        [Binding]
        public bool ShowShop {
            get => showShop;
            private set {
                if (showShop == value) return;
                showShop = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool ShowBrush {
            get => showBrush;
            private set {
                if (showBrush == value) return;
                showBrush = value;
                OnPropertyChanged();
            }
        }

        private Vector3 hintPosition;

        [Binding]
        public Vector3 HintPosition {
            get => hintPosition;
            set {
                if (EqualityComparer<Vector3>.Default.Equals(hintPosition, value)) return;
                hintPosition = value;
                OnPropertyChanged();
            }
        }

        private Sprite activeSprite;

        [Binding]
        public Sprite ActiveSprite {
            get => activeSprite;
            set {
                if (Equals(activeSprite, value)) return;
                activeSprite = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool IsCustomizingWalls => CurrentMode.IsCustomizingWalls;

        [Binding]
        public bool IsCustomizingFloors => CurrentMode.IsCustomizingFloors;

        private bool isHelpVisible = false;

        [Binding]
        public bool IsHelpVisible {
            get => isHelpVisible;
            private set {
                if (isHelpVisible == value) return;
                isHelpVisible = value;
                OnPropertyChanged();
            }
        }

        protected override void Awake() {
            base.Awake();
            // Gives the brush binding a sprite before any item has been dragged.
            ActiveSprite = Icons.General.NullSprite;
            poolPreset.gameObject.SetActive(false);
        }

        protected override void Start() {
            base.Start();
            // Clears any selection left in the scene when the window opens.
            Selector.DeselectAll();
            UserTappedScreen.AddListener(OnTap);
            ItemBought.AddListener(OnItemBought);
        }

        private void OnItemBought([UsedImplicitly] ShopItem shopItem) {
            pool.RefreshVisible();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            CurrentMode?.CleanUp();
            // Null-conditional calls let teardown run even when a signal property holds null.
            UserTappedScreen?.RemoveListener(OnTap);
            ItemBought?.RemoveListener(OnItemBought);
        }

        private void OnTap(Gesture gesture) {
            CurrentMode.OnScreenTap(gesture);
        }

        [Binding]
        public void SwitchHelp() {
            IsHelpVisible = !IsHelpVisible;
        }

        /// <summary>
        /// Only FloorPainting and WallPainting map to concrete modes, and each receives this view
        /// model for callbacks; every other value, Error included, yields a fresh NullMode.
        /// </summary>
        private GymCustomizationMode CreateModeByType(GymCustomizationType type) {
            switch (type) {
                case GymCustomizationType.FloorPainting: return new FloorPaintingMode(this);
                case GymCustomizationType.WallPainting: return new WallPaintingMode(this);
            }

            return new NullMode();
        }

        public void UpdatePool(List<TypedDraggableOptions> options) {
            // Unity's bool conversion is false for both null and destroyed objects, so at most one
            // clone exists at a time.
            if (pool) Destroy(pool.gameObject);

            // The clone is parented beside the preset so it sits in the same layout, and it is
            // activated because it copies the preset's inactive state.
            pool = Instantiate(poolPreset, poolPreset.transform.parent);
            pool.gameObject.SetActive(true);

            pool.SetOptions(options);
        }

        public void EnablePool() {
            pool.gameObject.SetActive(true);
        }

        /// <summary>
        /// Equipment editing, equipment and character selection modes, and the selector are
        /// switched together so they never disagree.
        /// </summary>
        public void SetSelectionsAllowedTo(bool value) {
            EquipmentManager.canEditEquip = value;
            EquipmentManager.SetEquipmentSelectionMode(value);
            PersonManager.SetCharactersSelectionMode(value);
            if (value) Selector.AllowSelection();
            else Selector.ForbidSelection();
        }

        private RoomType room;

        private Logic.Shop.Facade.Shop shop;

        /// <summary>
        /// Starting with NullMode gives CurrentTab, the wall and floor flags, and OnTap a mode to
        /// read before a tab is picked.
        /// </summary>
        private GymCustomizationMode currentMode = new NullMode();

        /// <summary>
        /// These three helpers keep the panels exclusive: paint shows only the brush, HideAll shows
        /// neither, and shop shows only the shop.
        /// </summary>
        public void SwitchToPaintMode() {
            ShowShop = false;
            ShowBrush = true;
        }

        public void HideAll() {
            ShowShop = false;
            ShowBrush = false;
        }

        public void SwitchToShopMode() {
            ShowShop = true;
            ShowBrush = false;
        }
    }
}
