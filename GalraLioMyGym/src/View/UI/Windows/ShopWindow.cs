/*
 * Shop window that opens either on the category list or on one category scrolled to a given entry.
 * ParseOptions picks the case from the options: a sport resource to show wins over a category. A
 * chosen category may scroll to an estate type's row in the equipment table. The scroll position
 * is a 0..1 fraction of the table, applied one frame later by a coroutine. Cancel returns from a
 * category to the list before closing, and hiding resets the view model to the list with no items.
 */
using System;
using System.Collections;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Notifications;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class ShopWindow : Window<ShopWindowViewModel, ShopWindowOptions>
    { 
        public override WindowType Type => new GalraLio.MyGym.View.UI.WindowTypes.XShop();

        protected override bool NeedInitDealy => true;

        protected override ShopWindowOptions DefaultOptions => new ShopWindowOptions();

        protected override void ParseOptions(ShopWindowOptions opts)
        {
            // The resource path skips the ScrollLocked assignment below, leaving whatever value
            // the view model already has.
            if (opts.ShowResource != null && opts.ShowResource.IsActive == true)
            {
                ViewModel.ShowCategory(ShopItemType.SportResources);
                float pos = PositionOfSportResource(opts.ShowResource);
                StartCoroutine(ScrollToPos(pos));
            }
            else
            {
                if (opts.Category != ShopItemType.None)
                {
                    ViewModel.ShowCategory(opts.Category);
                    float pos = PositionOfEstateType(opts.ShowEstateType);
                    StartCoroutine(ScrollToPos(pos));
                }
                else
                {
                    ViewModel.ShowCategories();
                }
                ViewModel.ScrollLocked = opts.ScrollLocked;
            }
        }

        public override void OnCancelPressed()
        {
            if (ViewModel.CategoriesShown == false)
            {
                ViewModel.ShowCategories();
            }
            else
            {
                base.OnCancelPressed();
            }
        }

        private float PositionOfEstateType(EstateType estateType)
        {
            // No estate type means the top of the list.
            if (estateType == null)
            {
                return 0;
            }

            return PositionOf(estateType.id, DataTables.instance.shopEquip, (int id, EquipDecorShopConfig item) => id == item.Id);
        }

        private float PositionOfSportResource(StorableType resource)
        {
            return PositionOf(resource, DataTables.instance.sportResources, (StorableType id, SportResourceConfig item) => id == item.Id);
        }

        private float PositionOf<T1, T2>(T1 id, T2[] table, Func<T1, T2, bool> equal)
        {
            float result = 0;
            for (var i = 0; i < table.Length; i++)
            {
                if (equal(id, table[i]))
                {
                    // Aims one row above the match, as a fraction of the last index. With 5 rows,
                    // a match at i=3 gives (3-1)/4 = 0.5; a match at i=0 gives -0.25, which is
                    // clamped to 0.
                    return Math.Max(0, (i - 1) * 1f / (table.Length - 1));
                }
            }
            // No match leaves the list at the top.
            return result;
        }

        private IEnumerator ScrollToPos(float pos)
        {
            // Waits one frame before setting the position, so the position is set after
            // ShowCategory has run.
            yield return null;
            ViewModel.ScrollPosition = pos;
        }

        protected override void OnHide()
        {
            base.OnHide();
            ViewModel.ShowCategories();
            ViewModel.CurrentItems.Clear();
            ViewModel.CategoriesShown = false;
        }

    }

    public class ShopWindowOptions : IWindowOptions
    {
        public ShopItemType Category { get; set; }

        public bool ScrollLocked { get; set; }

        public StorableType ShowResource { get; set; }
        
        public EstateType ShowEstateType { get; set; }
    }
}
