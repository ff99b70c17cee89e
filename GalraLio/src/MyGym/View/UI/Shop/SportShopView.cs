/*
 * Shop window listing SportShopViewItem entries under two tabs, resources and equipment. Awake
 * fills in the tab aliases and the items root. Each item it creates forwards its dirty signal to
 * onSetDirty, and its clicks to onBuy as the item's list index.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.UI.Shop
{
    [AddComponentMenu("Kingdom/View/UI/Shop/Sport Shop View")]
    public class SportShopView : UITabControlledList<SportShopViewItem>
    {
        public Action onSetDirty = () => { };
        public UnityEvent<int> onBuy = new UnityEventWithIndexer();

        protected new void Awake()
        {
            base.Awake();
            tabsGenericAliases = new[]
            {
                "tabBtn_resources",
                "tabBtn_equipment",
            };
            itemsRoot = genericView.GetTransform("contentRoot");
            // This second base call is the one that runs after the aliases above exist, so it
            // registers toggle callbacks for them.
            base.Awake();
        }

        public override WindowType Type
        {
            get { return new WindowTypes.SportShop(); }
        }

        protected override SportShopViewItem CreateNewItem()
        {
            var item = base.CreateNewItem();

            // This adds the delegate value current at creation; replacing onSetDirty on the view
            // later does not reach items already created.
            item.onSetDirty += onSetDirty;

            item.OnClickCallback += u =>
            {
                // The index is looked up at click time, so it follows the item's position in items
                // when clicked.
                onBuy.Invoke(items.IndexOf((SportShopViewItem)u));
            };
            return item;
        }

        public SportShopViewItem this[int i]
        {
            get { return items[i]; }
        }

        public void ShowResourcesTab()
        {
            Show();
            SwitchTab(0);
        }

        public void ShowTrainersTab()
        {
            Show();
            // Index 1 is the "tabBtn_equipment" alias.
            SwitchTab(1);
        }
    }
}
