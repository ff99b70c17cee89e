/*
 * Buy-list entry in the sportsmen agency. Its write-only properties push values into genericView
 * aliases: an icon looked up by sportsman type, the name, the cost with its currency icon, the
 * count and a sold state.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenAgencyViewItemBuy : UIBaseViewListItem
    {
        public System.Action<int> TimeOut_Callback;

        public SportsmanType icon
        {
            set { SetIcon(value); }
        }

        public string text
        {
            set { genericView.SetText("name", value); }
        }

        public Cost cost
        {
            set { SetCost(value); }
        }

        public int count
        {
            set { genericView.SetText("count", value.ToString()); }
        }

        public bool isSold
        {
            set { SetIsSold(value); }
        }

        protected new void Awake()
        {
            base.Awake();
        }

        void Start()
        {

        }

        private void SetIcon(SportsmanType value)
        {
            // The sportsman type, cast to int, must be a valid index into the sportsmen icon
            // collection.
            var icon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
            genericView.SetSprite("icon", icon);
        }

        private void SetCost(Cost cost)
        {
            // Only the CoinsOnly and BucksOnly cost types show a currency icon; any other type
            // shows none, but the price text is still written.
            genericView.SetActive("buyCoinsIcon", cost.type == Cost.CostType.CoinsOnly);
            genericView.SetActive("buyBucksIcon", cost.type == Cost.CostType.BucksOnly);
            genericView.SetText("price", cost.value.ToString());
        }

        private void SetIsSold(bool value)
        {
            // The sold mark and the buy button are always shown opposite each other.
            genericView.SetActive("sold", value);
            genericView.SetActive("btnBuy", !value);
        }
    }
}
