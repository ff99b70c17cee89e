using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI.Windows.Customize;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// View model of a shop window: first the list of categories (each possibly locked or with
    /// new items), then the items of the chosen category. A shop names its title, its shop, its
    /// categories and the room its customize button opens.
    /// </summary>
    [Binding]
    public abstract class AbstractShopWindowViewModel : WindowViewModel
    {
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        /// <summary>
        /// Localization key of the window title shown over the category list.
        /// </summary>
        protected abstract string Title { get; }

        /// <summary>
        /// Room the customize button opens for painting.
        /// </summary>
        protected abstract RoomType RoomToCustomize { get; }

        protected abstract Logic.Shop.Facade.Shop Shop { get; }

        protected abstract IEnumerable<ShopCategoryViewModel> CategoryModels { get; }

        /// <summary>
        /// Called each time the category list is shown, after the locks are updated.
        /// </summary>
        protected abstract void OnShowCategories();

        /// <summary>
        /// Sets a category's lock; by default categories are never locked.
        /// </summary>
        protected virtual void UpdateLock(ShopCategoryViewModel category)
        {
        }

        private Dictionary<ShopItemType, ShopCategoryViewModel> categories;
        private ShopCategoryViewModel currentCategory;
        private bool categoriesShown = true;
        private bool isCustomizeAvailable;
        private bool scrollLocked;
        private float scrollPosition;

        /// <summary>
        /// The shop's categories by item type, built from CategoryModels on first use.
        /// </summary>
        public Dictionary<ShopItemType, ShopCategoryViewModel> Categories
        {
            get
            {
                if (categories == null)
                {
                    categories = new Dictionary<ShopItemType, ShopCategoryViewModel>();
                    foreach (var category in CategoryModels)
                    {
                        categories[category.Type] = category;
                    }
                }
                return categories;
            }
        }

        /// <summary>
        /// Items of the category on screen.
        /// </summary>
        [Binding]
        public ObservableList<ShopItemViewModel> CurrentItems { get; } = new ObservableList<ShopItemViewModel>();

        [Binding]
        public string WindowTitle => categoriesShown || currentCategory == null ? Loc.Get(Title) : currentCategory.WindowTitle;

        [Binding]
        public bool CategoriesShown
        {
            get { return categoriesShown; }
            set
            {
                if (categoriesShown == value)
                {
                    return;
                }
                categoriesShown = value;
                OnPropertyChanged("CategoriesShown");
                OnPropertyChanged("WindowTitle");
            }
        }

        [Binding]
        public bool IsCustomizeAvailable
        {
            get { return isCustomizeAvailable; }
            set
            {
                if (isCustomizeAvailable == value)
                {
                    return;
                }
                isCustomizeAvailable = value;
                OnPropertyChanged("IsCustomizeAvailable");
            }
        }

        /// <summary>
        /// While locked the item list cannot be scrolled (tutorials point at one item).
        /// </summary>
        [Binding]
        public bool ScrollLocked
        {
            get { return scrollLocked; }
            set
            {
                if (scrollLocked == value)
                {
                    return;
                }
                scrollLocked = value;
                OnPropertyChanged("ScrollLocked");
            }
        }

        /// <summary>
        /// Normalized scroll position of the item list, 0 at the first item.
        /// </summary>
        [Binding]
        public float ScrollPosition
        {
            get { return scrollPosition; }
            set
            {
                scrollPosition = value;
                OnPropertyChanged("ScrollPosition");
            }
        }

        [Binding]
        public void ShowCategories()
        {
            foreach (var category in Categories.Values)
            {
                UpdateLock(category);
            }
            OnShowCategories();
            currentCategory = null;
            CurrentItems.Clear();
            CategoriesShown = true;
            OnPropertyChanged("WindowTitle");
        }

        public void ShowCategory(ShopItemType type)
        {
            if (Categories.TryGetValue(type, out var category))
            {
                ShowCategory(category);
            }
        }

        /// <summary>
        /// Fills the item list with the category's items; a locked category is not opened.
        /// </summary>
        public void ShowCategory(ShopCategoryViewModel category)
        {
            if (category == null)
            {
                return;
            }

            UpdateLock(category);
            if (category.IsLocked)
            {
                return;
            }

            currentCategory = category;
            CurrentItems.Clear();
            foreach (var item in category.GetItems(Shop, ShoppingProvider))
            {
                CurrentItems.Add(item);
            }
            ScrollPosition = 0f;
            CategoriesShown = false;
            OnPropertyChanged("WindowTitle");
        }

        /// <summary>
        /// Opens the customization window on the shop's room.
        /// </summary>
        [Binding]
        public void Customize()
        {
            if (!IsCustomizeAvailable)
            {
                return;
            }
            WindowWithOptionsRequest.Dispatch(new WindowTypes.GymCustomize(), new GymCustomizeWindowOptions
            {
                Type = GymCustomizationType.FloorPainting,
                Room = RoomToCustomize,
            });
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
