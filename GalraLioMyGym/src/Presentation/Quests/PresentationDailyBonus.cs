/*
 * Presenter for the daily bonus window, nested under the quests presenter. The constructor hooks
 * the view's show and close callbacks and feeds its timer with the time to the next day.
 * UpdateView copies each day from the logic into the matching view item. A click unlocks that day
 * in the logic and then redraws the whole list.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.DailyBonus;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationDailyBonus : BasePresentationNested<DailyBonusLogic, PresentationQuests>
    {
        [Inject] public NextDayDetector NextDayDetector { get; set; }

        private DailyBonusView view;

        public PresentationDailyBonus(DailyBonusLogic logic, PresentationQuests parentFacade) : base(logic, parentFacade)
        {
            view = gui.dailyBonus;
            view.OnUpdateContentOnShow_Callback = UpdateView;
            view.OnClosedByUserClick_Callback = logic.OnCloseByUserClick;

            // Yields an empty string when the detector is not injected, so the timer text is never
            // null.
            view.timer.textGetter = () => (NextDayDetector != null ? PrintHelper.GetTimeString(NextDayDetector.TimeToNextDay()) : null) ?? "";
        }

        public void UpdateView()
        {
            // Levels without the feature log an error and only refresh the HUD, leaving the view
            // unchanged.
            if (!logic.IsAvailableByLevel())
            {
                Debug.LogError("PresentationDailyBonus : not available for this level");
                gui.hud.RequestUpdateHUD();
                return;
            }

            view.btnCloseOn = logic.accepedByUser;
            view.UpdateItemsCount(logic.items.Length);

            for (int i = 0; i < logic.items.Length; i++)
            {
                DailyBonusItemLogicNew item = logic.items[i];
                DailyBonusViewItem viewItem = view.items[i];

                viewItem.idx = i;
                viewItem.sprite = item.data.reward.GetSprite();
                viewItem.count = item.data.reward.value;
                viewItem.claimed = item.data.claimed;
                viewItem.current = i == logic.currentDay && !item.data.claimed;
                // Every seventh day (indexes 6, 13, 20, and so on) is marked as a super bonus
                // until it is claimed.
                viewItem.superBonus = (i + 1) % 7 == 0 && !item.data.claimed;
                viewItem.dayNumber = i + 1;
                // Unclaimed days after the current one are gray; for example, with currentDay 2,
                // index 2 is current and index 3 is gray.
                viewItem.gray = i > logic.currentDay && !item.data.claimed;
                viewItem.OnClickCallback = OnItemClick;
            }
        }

        public void UpdateHUD()
        {
            gui.hud.RequestUpdateHUD();
        }

        public void OnItemClick(UIBaseViewListItem viewItem)
        {
            logic.Unlock(viewItem.idx);
            UpdateView();
        }
    }

}
