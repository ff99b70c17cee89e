/*
 * Shows a window that lists what the player is short of, either sportsmen or currencies and
 * storable resources, as icon-and-count slots in the needResources sub-view, with a bucks price on
 * the confirm button. Callers assign the OnOpenShop, OnConfirm or OnCancel delegates and then call
 * one of the OnNeed methods, which show the window and fill the slots. Each button handler copies
 * its delegate and nulls it before invoking it, so one assignment runs at most once and the
 * callback may safely set a new one.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Confirm Window Buy With Bucks")]
    public class ConfirmWithBucks : UIBaseView
    {
        #region Closures

        public Action OnOpenShop;
        public Action OnConfirm;
        public Action OnCancel;

        #endregion

        /// <summary>
        /// Write-only setters forward to genericView by element tag, so these four properties only
        /// push state to the UI and can't be read back.
        /// </summary>
        private string header { set { genericView.SetText("header", value); } }

        private string btnConfirmText { set { genericView.SetText("btnConfirmText", value); } }

        private bool btnShopOn { set { genericView.SetActive("btnShop", value); } }

        private bool btnConfirmOn { set { genericView.SetActive("btnConfirm", value); } }

        protected void Awake()
        {
            base.Awake();

            // The handlers read whichever delegates are set at click time, not at Awake.
            genericView.SetButtonCallback("btnShop", OnOpenShopClick);
            genericView.SetButtonCallback("btnConfirm", OnConfirmClick);
            genericView.SetButtonCallback("btnClose", OnCloseClick);
        }

        /// <summary>
        /// Each read builds a new window type instance.
        /// </summary>
        public override WindowType Type => new WindowTypes.ConfirmWithBucks();

        public void OnNeedSportsmen(MyGym.Data.Person.SportsmanType type, int bucksPrice)
        {
            // Single-type shortcut that wraps one sportsman type with count 1 into the array
            // overload.
            OnNeedSportsmen(new [] {new SportsmanCostUnit {sportsmanType = type, count = 1}}, bucksPrice);
        }

        public void OnNeedSportsmen(SportsmanCostUnit[] members, int bucksPrice)
        {
            Show();

            btnShopOn = false;
            btnConfirmOn = true;
            header = Loc.Get("laneQuestNotEnoughSportsmans");

            var needResources = genericView.GetSubView("needResources");
            // Hiding every item first clears slots left over from an earlier call, so only the
            // slots activated below stay visible.
            needResources.HideItems();

            var sportsmenIconsList = SingletonResource<GUICollections>.instance.sportsmenIcons;

            var resId = 0;
            foreach (var unit in members)
            {
                var resTag = "res" + resId;
                var resIconTag = resTag + "_icon";
                var resTextTag = resTag + "_text";
				
                needResources.SetActive(resTag, true);
                needResources.SetActive(resIconTag, true);
                needResources.SetActive(resTextTag, true);
				
                // The sportsman type's integer value indexes the icon list directly, so the list
                // order must match the enum order.
                var gymItem = sportsmenIconsList.items[(int)unit.sportsmanType];
                needResources.SetSprite(resIconTag, gymItem.sprite);
                needResources.SetText(resTextTag, "x" + unit.count);

                resId++;
                // Slots run res0 to res3, and the check after incrementing stops after the fourth
                // unit: five units fill res0 to res3 and the fifth is not shown.
                if (resId >= 4) break;
            }
			
            btnConfirmText = bucksPrice.ToString();
        }

        public void OnNeedResources2(ItemPrice costShortage, int bucksExtra, bool shopOn = true, bool confirmOn = false)
        {
            // Runs the full layout with default button flags, then overrides the flags and sets
            // the confirm text. The order matters because OnNeedResources sets both buttons itself
            // and never sets the confirm text.
            OnNeedResources(costShortage, true, false);
            btnConfirmText = bucksExtra.ToString();
            btnShopOn = shopOn;
            btnConfirmOn = confirmOn;
        }
        
        public void OnNeedResources(ItemPrice costShortage, bool shopOn = true, bool confirmOn = false)
        {
            Show();

            btnShopOn = shopOn;
            btnConfirmOn = confirmOn;

            // The header names coins only when the shortage holds nothing but coins.
            if (costShortage.IsCoinsOnly())
            {
                header = Loc.Get("confirmNotEnoughCoins");
            }
            else
            {
                header = Loc.Get("confirmNotEnoughRes");
            }

            var needResources = genericView.GetSubView("needResources");
            needResources.HideItems();

            // resId is shared by both loops, so resource slots continue after the currency slots:
            // two currencies and three resources give res0 and res1 to currencies, then res2 and
            // res3 to the first two resources. The four-slot stop is checked only in the resource
            // loop.
            var resId = 0;

            foreach (var currency in costShortage.Currencies)
            {
                var resTag = "res" + resId;
                var resIconTag = resTag + "_icon";
                var resTextTag = resTag + "_text";
                
                needResources.SetActive(resTag, true);
                needResources.SetActive(resIconTag, true);
                needResources.SetActive(resTextTag, true);
                
                needResources.SetSprite(resIconTag, Icons.Currencies.IconByType(currency.Type));
                needResources.SetText(resTextTag, currency.Amount.ToString());

                resId++;
            }
            
            foreach (var res in costShortage.Resources)
            {
                var resTag = "res" + resId;
                var resIconTag = resTag + "_icon";
                var resTextTag = resTag + "_text";
				
                needResources.SetActive(resTag, true);
                needResources.SetActive(resIconTag, true);
                needResources.SetActive(resTextTag, true);

                needResources.SetSprite(resIconTag, Storable.GetIcon(res.Type));
                needResources.SetText(resTextTag, "x" + res.Amount);

                resId++;
                if (resId >= 4) break;
            }
        }

        private void OnOpenShopClick()
        {
            // With a shop callback set, the window stays open and the callback decides what
            // happens next. With none set, the click just hides the window. The confirm and cancel
            // delegates are left in place.
            if (OnOpenShop != null)
            {
                var buffer = OnOpenShop;
                OnOpenShop = null;
                buffer();
            }
            else Hide();
        }

        private void OnConfirmClick()
        {
            // All delegates are cleared before the confirm callback runs, so the callback can set
            // fresh ones for a follow-up. The window hides afterwards only if the callback did not
            // already deactivate it.
            var buffer = OnConfirm;
            OnConfirm = null;
            OnOpenShop = null;
            OnCancel = null;
            if (buffer != null)
                buffer();
            if (gameObject.activeSelf) Hide();
        }

        private void OnCloseClick()
        {
            // The confirm and shop delegates are dropped, the cancel callback runs once, and the
            // window hides in every case.
            OnConfirm = null;
            OnOpenShop = null;
            var buffer = OnCancel;
            OnCancel = null;
            if (buffer != null)
                buffer();
            Hide();
        }
    }
}
