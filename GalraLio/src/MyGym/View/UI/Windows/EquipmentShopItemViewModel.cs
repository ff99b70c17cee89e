/*
 * Backs one equipment card in the shop window through UnityWeld bindings. The category sets stats,
 * stock count and maximum when it builds the card. Their setters also raise change events for the
 * derived display properties, so bound widgets refresh. Clicking buy hides the window and
 * dispatches the injected purchase signal with the item data.
 */
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class EquipmentShopItemViewModel : ShopItem3DViewModel
    {
        private Core.Strange.Signals.TryToBuyDecorOrEquipSignal _TryToBuyDecorOrEquipSignal;
        private Stats _Stats;
        private int _InStock;
        private int _MaxInStock;
        private Logic.Shop.Items.EquipShopItem _Data;

        [Inject] public Core.Strange.Signals.TryToBuyDecorOrEquipSignal TryToBuyDecorOrEquipSignal
        {
            get { return _TryToBuyDecorOrEquipSignal; }
            set
            {
                if (Equals(_TryToBuyDecorOrEquipSignal, value))
                    return;
                _TryToBuyDecorOrEquipSignal = value;
                OnPropertyChanged("TryToBuyDecorOrEquipSignal");
            }
        }

        /// <summary>
        /// Scales the main normalized stat down by four, so a value of 2 shows as 0.5.
        /// </summary>
        [Binding] public float ExercisePower
        {
            get { return Stats.MainNormalizedValue/4f; }
        }
        [Binding] public Sprite ExerciseSprite
        {
            get { return GUICollections.GetExerciseIcon(Stats.Type); }
        }
        [Binding] public string InStockValue
        {
            get { return string.Format("{0} / {1}", InStock, MaxInStock); }
        }
        /// <summary>
        /// True once the placed count reaches the maximum, e.g. 3 of 3; a count above the maximum
        /// also counts as full.
        /// </summary>
        [Binding] public bool CantPlaceMore
        {
            get { return InStock >= MaxInStock; }
        }

        /// <summary>
        /// The 3D preview shows only when the item is unlocked and another copy can still be
        /// placed.
        /// </summary>
        [Binding] public override bool PreviewActive
        {
            get { return !Lock.IsLocked && !CantPlaceMore; }
        }

        public Stats Stats
        {
            get { return _Stats; }
            set
            {
                // Equals skips notification when the same stats arrive again; the two derived
                // names are raised along with Stats because they read from it.
                if (Equals(_Stats, value))
                    return;
                _Stats = value;
                OnPropertyChanged("ExercisePower");
                OnPropertyChanged("ExerciseSprite");
                OnPropertyChanged("Stats");
            }
        }

        public int InStock
        {
            get { return _InStock; }
            set
            {
                // InStock and MaxInStock both feed the label, the full flag and preview
                // visibility, so each setter raises all three.
                if (Equals(_InStock, value))
                    return;
                _InStock = value;
                OnPropertyChanged("InStockValue");
                OnPropertyChanged("CantPlaceMore");
                OnPropertyChanged("PreviewActive");
                OnPropertyChanged("InStock");
            }
        }

        public int MaxInStock
        {
            get { return _MaxInStock; }
            set
            {
                if (Equals(_MaxInStock, value))
                    return;
                _MaxInStock = value;
                OnPropertyChanged("InStockValue");
                OnPropertyChanged("CantPlaceMore");
                OnPropertyChanged("PreviewActive");
                OnPropertyChanged("MaxInStock");
            }
        }

        public Logic.Shop.Items.EquipShopItem Data
        {
            get { return _Data; }
            set
            {
                if (Equals(_Data, value))
                    return;
                _Data = value;
                OnPropertyChanged("Data");
            }
        }

        [Binding]
        public void OnBuyClicked()
        {
            HideWindow();
            TryToBuyDecorOrEquipSignal.Dispatch(Data);
            Debug.Log("Equipment buy clicked");
        }

    }
}
