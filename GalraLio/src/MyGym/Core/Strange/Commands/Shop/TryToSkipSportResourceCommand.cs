/*
 * Lets the player pay bucks to finish a sport resource's running timer early. The price comes from
 * DynamicPrice.GetSkipCost for the seconds left and is charged as a bucks-only Cost. When
 * SpendMoney succeeds, the timer is removed and the view model's lock is replaced with NoLock. A
 * failed spend leaves both the timer and the lock as they are, and an item with no timer only logs
 * an error.
 */
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToSkipSportResourceCommand : Command
    {
        [Inject]
        public SportResourcesShopItemViewModel ViewModel { get; set; }

        [Inject]
        public LogicUltimateShop UltimateShop { get; set; }


        public override void Execute() {
            SportResourcesShopItemViewModel sportShopItem = ViewModel;
            var item = sportShopItem.Data;
            var playerProfileInteractionProvider = UnityEngine.Object.FindObjectOfType<BasePresenter>().playerProfileInteractionProvider;

            var timer = UltimateShop.GetTimerForItem(item);
            if (timer != null) {
                // The int cast truncates the remaining time; for example, 90.7 seconds left is
                // priced as 90.
                int cost = DynamicPrice.GetSkipCost((int) timer.secondsToFinish);

                Cost sportResourceSkipCost = new Cost(Cost.CostType.BucksOnly, cost);

                if (playerProfileInteractionProvider.SpendMoney(sportResourceSkipCost,
                    new MoneyInfo("SportResource", "Skip " + (PlayerProfile.ResourceType)item.Id))) {
                    UltimateShop.RemoveTimerForItem(item);
                    sportShopItem.Lock = new NoLock();
                }
            }
            else {
                Debug.LogError("OnSkip : no timer");
            }
        }
    }
}
