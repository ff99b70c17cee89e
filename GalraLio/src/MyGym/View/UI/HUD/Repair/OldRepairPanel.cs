/*
 * Fills a repair-cost panel with the amount the player has, the cost, the resource's icon, and a
 * premium-currency price when the player is short. Awake looks up each widget by child path.
 * SetData then fills whichever widgets were found and skips any that are missing. The button
 * handler hides the panel and then runs the caller's action. Hide clears the button's listeners,
 * so a handler from an earlier SetData call is not left attached.
 */
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    /// <summary>
    /// Do not use
    /// The new panel implementation, MVVM with UnityWeld: RepairPanel
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/HUD/Repair/Repair Panel")]
    [DisallowMultipleComponent]
    public class OldRepairPanel : SlidingPanel
    {
        new void Awake()
        {
            button = transform.GetComponentInChild<Button>("Button");
            repairIcon = transform.GetComponentInChild<Image>("Resource/Icon");
            repairCostTxt = transform.GetComponentInChild<Text>("Resource/Txt");
            fitBucksIcon = transform.GetComponentInChild<Image>("Button/TextLayout/FitBucksIcon");
            repairBucksCostTxt = transform.GetComponentInChild<Text>("Button/TextLayout/RepairBucksCostTxt");
        }

        #region Public functions
        public void SetData(Cost repairCost, int repairResourcesAvailable, Action onClick)
        {
            // True only when strictly short. For example, 3 available against a cost of 5 gives
            // true, 5 against 5 gives false.
            bool noResources = repairResourcesAvailable < repairCost.value;
            // Renders "available/cost" with only the available number colored by sufficiency, e.g.
            // "3/5" with 3 in the shortfall color.
            if (repairCostTxt != null)
                repairCostTxt.text = string.Format("<color={0}>{1}</color>/{2}", repairResourcesAvailable >= repairCost.value ? "#333333FF" : "#CA0000", repairResourcesAvailable, repairCost.value);
            
            if(repairIcon != null)
            {
                // The resource type enum value is used directly as the index into the shared
                // storage icon list.
                int itemNum = (int)repairCost.resourceType;
                // The bounds check keeps an enum value outside the list from indexing past its
                // end.
                if (itemNum >= 0 && itemNum < storageItems.Length)              //Needed for editor not to crash!
                    repairIcon.sprite = storageItems[itemNum].sprite;
            }
            if (button != null)
            {
                // SetData can run many times on one panel; without clearing, each call would stack
                // another handler and one click would run every earlier callback.
                button.onClick.RemoveAllListeners();

                // A null action leaves the button with no listener at all.
                if(onClick != null)
                    button.onClick.AddListener(() =>
                    {
                        // Hide also removes all button listeners, but this closure has already
                        // been invoked and still holds onClick, so the action runs afterwards.
                        Hide();
                        if (onClick != null)
                            onClick.Invoke();
                    });
            }
            if(fitBucksIcon != null)
            {
                // The icon and the price text share the same flag, so they appear and disappear
                // together.
                fitBucksIcon.gameObject.SetActive(noResources);
            }

            if (repairBucksCostTxt != null)
            {
                repairBucksCostTxt.gameObject.SetActive(noResources);

                // The price depends only on the resource type, not on repairCost.value, and is
                // only written when it is shown.
                if (noResources)
                    repairBucksCostTxt.text = CurrencyExchange.PriceInFitbucks(repairCost.resourceType).ToString();
            }
        }

        public override void Hide()
        {
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
            }
            base.Hide();
        }
        #endregion

        #region Private function
        private StorageIconsList.StorageItemDesc[] storageItems
        {
            // Yields null when the global icon collection has no storage icon list.
            get { return GUICollections.instance.storageIcons == null ? null : GUICollections.instance.storageIcons.items; }
        }
        #endregion

        #region Private variables
        //fields
        Button button;
        Image repairIcon;
        Text repairCostTxt;
        Image fitBucksIcon;
        Text repairBucksCostTxt;

        #endregion
    }
}
