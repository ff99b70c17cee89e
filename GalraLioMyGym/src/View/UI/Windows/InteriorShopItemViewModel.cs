/*
 * Binding view model for one interior item in the shop. It adds to the shared shop item fields
 * whether the item is owned, which of two previews is shown, and the item data. Each setter skips
 * equal values and raises change notices, including notices for the derived properties that read
 * it.
 */
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class InteriorShopItemViewModel : ShopItemViewModel
    {
        /// <summary>
        /// Id of interior in shop config
        /// </summary>
        [Binding]
        public int InteriorId
        {
            get => interiorId;
            set
            {
                if (interiorId == value) return;
                interiorId = value;
                OnPropertyChanged(nameof(InteriorId));
            }
        }
        private int interiorId;


        [Binding]
        public bool IsOwned
        {
            get => isOwned;
            set
            {
                if (isOwned == value) return;
                isOwned = value;
                // ShowPrice depends on IsOwned, so bound views are told it changed too. ShowPrice
                // also reads IsLocked, whose notice comes from the base Lock setter.
                OnPropertyChanged(nameof(ShowPrice));
                OnPropertyChanged(nameof(IsOwned));
            }
        }
        private bool isOwned;

        [Binding]
        public bool ShowPrice => !IsLocked && !IsOwned;

        [Binding]
        public bool ShowWallPreview
        {
            get => showWallPreview;
            set
            {
                if (showWallPreview == value) return;
                showWallPreview = value;
                // ShowFloorPreview is always the inverse of ShowWallPreview, so a view bound to
                // both sees one true and one false.
                OnPropertyChanged(nameof(ShowFloorPreview));
                OnPropertyChanged(nameof(ShowWallPreview));
            }
        }
        private bool showWallPreview;

        [Binding]
        public bool ShowFloorPreview => !ShowWallPreview;

        public InteriorShopItem Data
        {
            get => data;
            set
            {
                if (Equals(data, value)) return;
                data = value;
                OnPropertyChanged(nameof(Data));
            }
        }
        private InteriorShopItem data;
    }
}
