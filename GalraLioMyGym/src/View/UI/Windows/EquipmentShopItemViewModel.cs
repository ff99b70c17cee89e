/*
 * Shop row view model for one equipment item, bound through UnityWeld. Stats feeds the exercise
 * power bar and icon, and InStock and MaxInStock feed the stock label and the place-more limit.
 * Every setter returns early on an unchanged value, then raises change events for each bound
 * property derived from it. Clicking buy hides the window and dispatches the injected signal with
 * Data, so TryToBuyDecorOrEquipSignal and Data must be set before the button can be pressed.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class EquipmentShopItemViewModel : ShopItem3DViewModel
    {
        private TryToBuyDecorOrEquipSignal _tryToBuyDecorOrEquipSignal;
        private Stats _stats;
        private int _inStock;
        private int _maxInStock;
        private EquipShopItem _data;

        [Inject]
        public TryToBuyDecorOrEquipSignal TryToBuyDecorOrEquipSignal
        {
            get => _tryToBuyDecorOrEquipSignal;
            set
            {
                if (Equals(_tryToBuyDecorOrEquipSignal, value)) return;
                _tryToBuyDecorOrEquipSignal = value;
                OnPropertyChanged(nameof(TryToBuyDecorOrEquipSignal));
            }
        }
        [Binding]
        public float ExercisePower => Stats.MainNormalizedValue / 4f;
        [Binding]
        public Sprite ExerciseSprite => GUICollections.GetExerciseIcon(Stats.Type);
        [Binding]
        public string InStockValue => $"{InStock} / {MaxInStock}";
        /// <summary>
        /// Uses &gt;= rather than ==, so a stock count above the maximum still blocks placing more.
        /// </summary>
        [Binding]
        public bool CantPlaceMore => InStock >= MaxInStock;

        public Stats Stats
        {
            get => _stats;
            set
            {
                if (Equals(_stats, value)) return;
                _stats = value;
                OnPropertyChanged(nameof(ExercisePower));
                OnPropertyChanged(nameof(ExerciseSprite));
                OnPropertyChanged(nameof(Stats));
            }
        }
        /// <summary>
        /// InStockValue, CantPlaceMore and PreviewActive are computed from this value, so the
        /// setter notifies each of them. A derived property added later must be notified here and
        /// in MaxInStock.
        /// </summary>
        public int InStock
        {
            get => _inStock;
            set
            {
                if (_inStock == value) return;
                _inStock = value;
                OnPropertyChanged(nameof(InStockValue));
                OnPropertyChanged(nameof(CantPlaceMore));
                OnPropertyChanged(nameof(PreviewActive));
                OnPropertyChanged(nameof(InStock));
            }
        }
        public int MaxInStock
        {
            get => _maxInStock;
            set
            {
                if (_maxInStock == value) return;
                _maxInStock = value;
                OnPropertyChanged(nameof(InStockValue));
                OnPropertyChanged(nameof(CantPlaceMore));
                OnPropertyChanged(nameof(PreviewActive));
                OnPropertyChanged(nameof(MaxInStock));
            }
        }
        [Binding]
        public override bool PreviewActive => !Lock.IsLocked && !CantPlaceMore;

        public EquipShopItem Data
        {
            get => _data;
            set
            {
                if (Equals(_data, value)) return;
                _data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        [Binding]
        public void OnBuyClicked()
        {            
            HideWindow();            
            TryToBuyDecorOrEquipSignal.Dispatch(Data);
            GalraLio.Debug.Log("Equipment buy clicked");
        }
    }
}
