/*
 * Turns the shop's items into bindable card view models, one shop tab at a time. Each tab has a
 * fixed item type, a localized title, and HasUpdates and IsLocked flags that raise PropertyChanged
 * only when the value changes. The generic base fetches the shop's items of its type, has the
 * subclass build a card for each one, then injects every card through the shop's binder. The four
 * concrete tabs differ only in which item fields they copy onto their card type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// One shop tab: its item type, localized title, update and lock markers, and the factory for
    /// its item cards.
    /// </summary>
    [Binding]
    public abstract class ShopCategoryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each concrete tab returns a constant, and its card builder compares against it to decide
        /// IsNew.
        /// </summary>
        public abstract ShopItemType Type { get; }
        public abstract string WindowTitle { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The Shop facade supplies the items and the injector, and the ShoppingProvider supplies
        /// per-card state such as the new-item list.
        /// </summary>
        public abstract List<ShopItemViewModel> GetItems(Logic.Shop.Facade.Shop shop, ShoppingProvider shoppingProvider);

        [Binding]
        public bool HasUpdates
        {
            get => hasUpdates;
            set
            {
                // The guard keeps repeated equal sets silent, so setting true twice notifies
                // bindings once.
                if (hasUpdates == value) return;
                hasUpdates = value;
                OnPropertyChanged(nameof(HasUpdates));
            }
        }
        private bool hasUpdates;

        [Binding]
        public bool IsLocked
        {
            get => isLocked;
            set
            {
                if (isLocked == value) return;
                isLocked = value;
                OnPropertyChanged(nameof(IsLocked));
            }
        }
        private bool isLocked;

        /// <summary>
        /// Public and virtual, so subclasses and outside code can raise notifications for other
        /// property names through the same event.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
    }

    /// <summary>
    /// Builds one card per shop item of type T, in the order the shop returns them.
    /// </summary>
    public abstract class ShopCategoryViewModel<T> : ShopCategoryViewModel where T : ShopItem
    {
        /// <summary>
        /// Receives the ShoppingProvider, not the Shop facade, even though the parameter is named
        /// shop in the overrides.
        /// </summary>
        protected abstract ShopItemViewModel CreateViewModel(ShoppingProvider shop, T data);

        public override List<ShopItemViewModel> GetItems(Logic.Shop.Facade.Shop shop, ShoppingProvider shoppingProvider)
        {
            // Each call creates new view models, so earlier cards are not updated by later calls.
            // Each card is injected (its buy signals), as the bank's are.
            var models = shop.GetItems<T>().Select(item => CreateViewModel(shoppingProvider, item)).ToList();
            // Injection runs only after every card for the tab has been built.
            models.ForEach(model => shop.Binder.injector.Inject(model));
            return models;
        }

    }

    public class EquipmentCategory : ShopCategoryViewModel<EquipShopItem>
    {
        /// <summary>
        /// IsNew below compares against the literal Equipment value, which equals this Type.
        /// </summary>
        public override ShopItemType Type => ShopItemType.Equipment;

        public override string WindowTitle => Loc.Get("shopTabEquipment");

        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, EquipShopItem data)
        {
            // The equipment count and cap together let the card show how many more can be owned.
            return new EquipmentShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Stats = DataTables.instance.estateTypes[data.Id].stats,
                Mesh = data.MeshPrefab,
                InStock = shop.EquipmentManager.GetEquipmentsCount(data.Id),
                MaxInStock = shop.EquipmentManager.maxSameEquipmentCount,
                Lock = data.GetLock(),
                IsNew = shop.GetNew().Any(info => info.category == ShopItemType.Equipment && info.id == data.Id)
            };
        }
    }

    public class DecorCategory : ShopCategoryViewModel<DecorShopItem>
    {
        public override ShopItemType Type => ShopItemType.Decor;

        public override string WindowTitle => Loc.Get("shopTabDecor");

        /// <summary>
        /// For each card, IsNew scans the whole new-item list for a matching category and id, so
        /// the cost grows with items times new entries.
        /// </summary>
        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, DecorShopItem data)
        {
            return new DecorShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Lock = data.GetLock(),
                Mesh = data.MeshPrefab,
                IsNew = shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
                Likes = data.Style
            };
        }
    }

    public class SportEquipmentCategory : ShopCategoryViewModel<SportEquipShopItem>
    {
        public override ShopItemType Type => ShopItemType.SportEquipment;

        public override string WindowTitle => Loc.Get("shopTabProEquip");

        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, SportEquipShopItem data)
        {
            return new SportEquipmentShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Lock = data.GetLock(),
                Mesh = data.MeshPrefab,
                IsNew = shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
                InStorage = data.Count,
                CantPlaceMore = !data.CanPlaceMore()
            };
        }
    }

    public class SportResourcesCategory : ShopCategoryViewModel<SportResourceShopItem>
    {
        public override ShopItemType Type => ShopItemType.SportResources;
        
        public override string WindowTitle => Loc.Get("shopTabSportResources");

        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, SportResourceShopItem data)
        {
            // Resource cards show an Icon instead of a Mesh and have no stock cap.
            return new SportResourcesShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Lock = data.GetLock(),
                IsNew = shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
                InStorage = data.Count,
                Icon = data.Icon,
                ForceShowSkip = true
            };
        }
    }
}
