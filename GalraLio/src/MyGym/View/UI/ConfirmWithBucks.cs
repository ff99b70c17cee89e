/*
 * Window that lists up to four needed items, shown as sportsmen, exercises or missing coins and
 * resources, and shows a price on its confirm button. Each option method shows the window, hides
 * the old slots and fills slots named res0 to res3 with an icon and a count. Callers then set
 * OnOpenShop, OnConfirm and OnCancel. The click handlers clear the stored actions before running
 * one, so each action fires at most once per prompt. Confirm and close clear all three actions;
 * shop clears only its own.
 */
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;
using System.Collections.Generic;

namespace GalraLio.MyGym.View.UI
{
    [AddComponentMenu("Kingdom/View/UI/Confirm Window Buy With Bucks")]
    [DisallowMultipleComponent]
    public class ConfirmWithBucks : UIBaseView
    {
        /// <summary>
        /// One-shot action: a shop click clears it before running it. If it is null, the click only
        /// hides the window.
        /// </summary>
        public System.Action OnOpenShop;
        public System.Action OnConfirm;
        public System.Action OnCancel;

        /// <summary>
        /// Write-only helpers that forward text or visibility to the generic view's element with
        /// the given name.
        /// </summary>
        string header
        {
            set
            {
                genericView.SetText("header", value);
            }
        }
        string btnConfirmText
        {
            set
            {
                genericView.SetText("btnConfirmText", value);
            }
        }
        bool btnShopOn
        {
            set
            {
                genericView.SetActive("btnShop", value);
            }
        }
        bool btnConfirmOn
        {
            set
            {
                genericView.SetActive("btnConfirm", value);
            }
        }

        /// <summary>
        /// The three buttons are bound to their handlers by element name once, after base.Awake.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            genericView.SetButtonCallback("btnShop", OnOpenShopClick);
            genericView.SetButtonCallback("btnConfirm", OnConfirmClick);
            genericView.SetButtonCallback("btnClose", OnCloseClick);
        }

        public override WindowTypes Type
        {
            get { return WindowTypes.ConfirmWithBucks; }
        }

        // ----------------------------------------------------------------
        // Options

        public void OnNeedSportsmen(SportsmanType type, int bucksPrice)
        {
            // Single-type overload that builds a one-entry list with count 1.
            OnNeedSportsmen( new SportsmanCostUnit[1] 
            { 
                new SportsmanCostUnit { sportsmanType = type, count = 1  } 
            }, bucksPrice);
        }

        public void OnNeedSportsmen(SportsmanCostUnit[] members, int bucksPrice)
        {
            Show();

            btnShopOn = false;
            btnConfirmOn = true;

            header = Loc.Get("laneQuestNotEnoughSportsmans");

            var needResources = genericView.GetSubView("needResources");
            // Slots from an earlier prompt are hidden first; each slot used below is turned back
            // on.
            needResources.HideItems();

            var icons = SingletonResource<GUICollections>.instance.sportsmenIcons;

            int index = 0;
            foreach (var pair in members)
            {
                // Slot element names follow the pattern res{n}, res{n}_icon and res{n}_text.
                string resources = "res" + index.ToString();
                string resI = "res" + index.ToString() + "_icon";
                string resT = "res" + index.ToString() + "_text";
                needResources.SetActive(resources, true);
                needResources.SetActive(resI, true);
                needResources.SetActive(resT, true);

                // The sportsman type's numeric value indexes the icon list directly.
                needResources.SetSprite(resI, icons.items[(int)pair.sportsmanType].sprite);
                needResources.SetText(resT, "x" + pair.count.ToString());
                    
                index++;
                // At most four slots are filled; any further entries are not shown.
                if (index >= 4)
                {
                    break;
                }
            }

            btnConfirmText = bucksPrice.ToString();
        }

        public void OnNeedExercises(Dictionary<Exercise, int> exercises, int bucksPrice)
        {
            Show();

            btnShopOn = false;
            btnConfirmOn = true;

            header = "Complete all objectives";

            var needResources = genericView.GetSubView("needResources");
            needResources.HideItems();

            var icons = SingletonResource<GUICollections>.instance.exerciseSpritesList;

            int index = 0;
            foreach (var memberPair in exercises)
            {
                string resources = "res" + index.ToString();
                string resI = "res" + index.ToString() + "_icon";
                string resT = "res" + index.ToString() + "_text";
                needResources.SetActive(resources, true);
                needResources.SetActive(resI, true);
                needResources.SetActive(resT, true);

                // The modulo wraps out-of-range icon ids. Example: icon 7 with 5 sprites uses
                // sprite 2.
                var iconIndex = memberPair.Key.icon % icons.array.Length;
                needResources.SetSprite(resI, icons.array[iconIndex]);
                // Unlike the sportsmen and resource slots, the count here has no "x" prefix.
                needResources.SetText(resT, memberPair.Value.ToString());

                index++;
                if (index >= 4)
                {
                    break;
                }
            }

            btnConfirmText = bucksPrice.ToString();
        }

        /// <summary>
        /// Fills the window through OnNeedResources, then overrides both button states with this
        /// method's arguments and sets the price. OnNeedResources itself leaves the confirm text
        /// unchanged.
        /// </summary>
        public void OnNeedResources2(Cost costShortage, int bucksExtra, bool shopOn = true, bool confirmOn = false)
        {
            OnNeedResources(costShortage, true, false);
            btnConfirmText = bucksExtra.ToString();
            btnShopOn = shopOn;
            btnConfirmOn = confirmOn;
        }

        public void OnNeedResources(Cost costShortage, bool shopOn = true, bool confirmOn = false)
        {
            Show();

            btnShopOn = shopOn;
            btnConfirmOn = confirmOn;

            if (costShortage.type == Cost.CostType.CoinsOnly)
            {
                header = Loc.Get("confirmNotEnoughCoins");
            }
            else
            {
                header = Loc.Get("confirmNotEnoughRes");
            }
            

            var needResources = genericView.GetSubView("needResources");
            needResources.HideItems();

            var icons = SingletonResource<GUICollections>.instance.storageIcons;

            int index = 0;
            // Coins take slot 0, and only when the cost type includes coins and the amount is
            // positive.
            if (costShortage.type == Cost.CostType.ResourcesAndCoins ||
                costShortage.type == Cost.CostType.CoinsOnly)
            {
                if (costShortage.value > 0)
                {
                    string resources = "res" + index.ToString();
                    string resI = "res" + index.ToString() + "_icon";
                    string resT = "res" + index.ToString() + "_text";
                    needResources.SetActive(resources, true);
                    needResources.SetActive(resI, true);
                    needResources.SetActive(resT, true);

                    needResources.SetSprite(resI, SingletonResource<GUICollections>.instance.GetSpriteCoins());
                    needResources.SetText(resT, costShortage.value.ToString());

                    index++;
                }
            }

            // The cap of four is checked only after each resource, so coins count toward it.
            // Example: coins plus five resources shows coins and three resources.
            foreach (var resourcesPair in costShortage.resources)
            {
                string resources = "res" + index.ToString();
                string resI = "res" + index.ToString() + "_icon";
                string resT = "res" + index.ToString() + "_text";
                needResources.SetActive(resources, true);
                needResources.SetActive(resI, true);
                needResources.SetActive(resT, true);

                // The resource key's numeric value indexes the storage icon list.
                needResources.SetSprite(resI, icons.items[(int)resourcesPair.Key].sprite);
                needResources.SetText(resT, "x" + resourcesPair.Value.ToString());

                index++;
                if (index >= 4)
                {
                    break;
                }
            }
        }


        /// <summary>
        /// When a shop action exists, the window is not hidden here and the confirm and cancel
        /// actions stay set; the action decides what follows.
        /// </summary>
        void OnOpenShopClick()
        {
            if (OnOpenShop != null)
            {
                var callback = OnOpenShop;
                OnOpenShop = null;
                callback();
            }
            else
            {
                Hide();
            }
        }

        void OnConfirmClick()
        {
            // Shop and cancel are cleared too, so a confirmed prompt cannot later trigger a stale
            // shop or cancel action.
            var callback = OnConfirm;
            OnConfirm = null;
            OnOpenShop = null;
            OnCancel = null;

            if (callback != null)
            {
                callback();
            }

            // The action may already have closed the window, so Hide is skipped when it is
            // inactive.
            if (gameObject.activeSelf)
            {
                Hide();
            }
        }

        /// <summary>
        /// Confirm and shop are cleared so they cannot fire later. Cancel runs once, and the window
        /// hides whether or not a cancel action was set.
        /// </summary>
        void OnCloseClick()
        {
            OnConfirm = null;
            OnOpenShop = null;
            var callback = OnCancel;
            OnCancel = null;
            if (callback != null)
            {
                callback();
            }
            Hide();
        }
    }
}
