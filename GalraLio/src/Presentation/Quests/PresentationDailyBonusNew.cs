/*
 * Shows the daily bonus calendar and the HUD button that opens it. The constructor makes
 * UpdateView the on-show refresh, passes user closing to the logic, lets the logic's availability
 * decide whether the HUD button is enabled, and takes the timer text from the time left to the
 * next day. UpdateView writes one item per day, and clicking an item unlocks that day and redraws.
 */
using Logic.Definitions;
using Logic.Quests;
using Logic.Quests.DailyBonus;
using Presentation.Base;
using Presentation.Facades;
using UnityEngine;
using View;
using View.UI;
using View.UI.Base;

namespace Presentation.Quests
{
    public class PresentationDailyBonusNew : BasePresentationNested<DailyBonusLogicNew, PresentationQuests>
    {
        DailyBonusViewNew view;

        public PresentationDailyBonusNew(DailyBonusLogicNew logic, PresentationQuests parentFacade) : base(logic, parentFacade)
        {
            view = gui.dailyBonusNew;
            view.OnUpdateContentOnShow_Callback = UpdateView;
            view.OnClosedByUserClick_Callback = logic.OnCloseByUserClick;

            // Availability is asked of the logic each time the button checks.
            gui.hud.btnDailyBonus.CanEnabled_Callback = IconVisible;

            view.timer.textGetter = delegate
            {
                return PrintHelper.GetTimeString(logic.timeToNextDay);
            };
        }

        public void UpdateView()
        {
            // When the level does not allow the bonus, the items are left as they are and only the
            // HUD is refreshed.
            if (!logic.IsAvailableByLevel())
            {
                Debug.LogError("PresentationDailyBonus : not available for this level");
                gui.hud.UpdateHUD();
                return;
            }

            // The close button appears only after the logic records acceptance.
            view.btnCloseOn = logic.accepedByUser;
            view.UpdateItemsCount(logic.items.Length);

            for (int i = 0; i < logic.items.Length; i++)
            {
                DailyBonusItemLogicNew item = logic.items[i];
                DailyBonusViewItemNew viewItem = view.items[i];

                viewItem.idx = i;
                viewItem.sprite = item.data.reward.sprite;
                viewItem.count = item.data.reward.value;
                viewItem.claimed = item.data.claimed;
                // With currentDay 2, item 2 is highlighted unless already claimed.
                viewItem.current = i == logic.currentDay && !item.data.claimed;
                // Every seventh day is a super bonus: i = 6 gives day 7 and 7 % 7 == 0, then days
                // 14, 21 and so on.
                viewItem.superBonus = (i + 1)%7 == 0 && !item.data.claimed;
                viewItem.dayNumber = i + 1;
                // Unclaimed days after the current one are greyed.
                viewItem.gray = i > logic.currentDay && !item.data.claimed;
                viewItem.OnClickCallback = OnItemClick;
            }
        }

        public void UpdateHUD()
        {
            gui.hud.btnDailyBonus.turnOn = true;
        }

        public void OnItemClick(UIBaseViewListItem viewItem)
        {
            // The clicked item's index selects the day to unlock, then the whole list is redrawn.
            logic.Unlock(viewItem.idx);
            UpdateView();
        }

        bool IconVisible()
        {
            return logic.IsAvailable();

        }
    }
}
