/*
 * Sportsmen agency window with a sell tab and a buy tab. Awake finds both list components and
 * points the sell list and this tabbed list at their item containers. It also hides every entry
 * already under the buy list and names the two tab buttons, with sell at index 0 and buy at index
 * 1. Update calls updateTimer once per frame.
 */
using System;
using UnityEngine;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using JetBrains.Annotations;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenAgencyView : UITabControlledList<SportsmenViewItem>
    {
        public SportsmenAgencyViewListSell slotsSell;
        public SportsmenAgencyViewListBuy slotsBuy;

        /// <summary>
        /// Called every frame from Update; while it is null, an error is logged on every frame.
        /// </summary>
        public Action updateTimer;

        public string textTime
        {
            set { slotsBuy.genericView.SetText("time", value); }
        }

        protected override void Awake()
        {
            base.Awake();

            slotsSell = genericView.GetComponent<SportsmenAgencyViewListSell>("sell");
            slotsSell.itemsRoot = slotsSell.genericView.GetTransform("itemsSell");
            // Items of this tabbed list go under the sell list's "items" container, while the sell
            // list's own items go under "itemsSell".
            itemsRoot = slotsSell.genericView.GetTransform("items");

            slotsBuy = genericView.GetComponent<SportsmenAgencyViewListBuy>("buy");
            slotsBuy.itemsRoot = slotsBuy.genericView.GetTransform("items");

            foreach (Transform trans in slotsBuy.itemsRoot)
            {
                trans.gameObject.SetActive(false);
            }

            tabsGenericAliases = new string[]
            {
                "tabBtn_sell",
                "tabBtn_buy",
            };

            base.Awake();
        }

        public override WindowType Type
        {
            get { return new SportsmenAgency(); }
        }

        [UsedImplicitly]
        void Update()
        {
            if (updateTimer != null)
                updateTimer();
            else
                Debug.LogError("updateTimer is null");
        }

        /// <summary>
        /// Index 1 is the buy tab, matching the order of tabsGenericAliases.
        /// </summary>
        public void ShowBuyTab()
        {
            Show();
            SwitchTab(1);
        }
    }
}
