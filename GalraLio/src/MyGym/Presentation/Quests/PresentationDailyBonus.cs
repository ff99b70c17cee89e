/*
 * Binds DailyBonusLogic to the gui.dailyBonus window. The constructor hooks the refresh-on-show
 * callback, the user close and the timer text. UpdateView draws one list item per logic item from
 * its reward, claimed flag and position against currentDay. A click unlocks that item in logic and
 * redraws the whole list.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Assets;
using GalraLio.MyGym.View.Base;
using GalraLio.MyGym.View.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.DailyBonus;
using GalraLio.MyGym.View.UI.HUD;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationDailyBonus : BasePresentationNested<DailyBonusLogic, PresentationQuests>
    {
        private DailyBonusView view;

        public PresentationDailyBonus(DailyBonusLogic logic, PresentationQuests parentFacade) : base(logic,
            parentFacade)
        {
            view = gui.dailyBonus;

            view.OnUpdateContentOnShow_Callback = UpdateView;
            view.OnClosedByUserClick_Callback = logic.OnCloseByUserClick;

            // The getter runs whenever the timer needs text, so it always shows the current
            // logic.timeToNextDay.
            view.timer.textGetter = () => PrintHelper.GetTimeString(logic.timeToNextDay);
        }

        public void UpdateView()
        {
            // When the level does not allow the bonus, the items are left as they were; only an
            // error is logged and the HUD refreshed.
            if (!logic.IsAvailableByLevel())
            {
                Debug.LogError("PresentationDailyBonus : not available for this level");
                gui.hud.UpdateHUD();
                return;
            }

            // The close button is enabled only once logic.accepedByUser is true.
            view.btnCloseOn = logic.accepedByUser;

            // Resizes the view list first so view.items[i] exists for every logic item below.
            view.UpdateItemsCount(logic.items.Length);

            for (int i = 0; i < logic.items.Length; i++)
            {
                var item = logic.items[i];
                var viewItem = view.items[i];

                viewItem.idx = i;
                viewItem.sprite = item.data.reward.GetSprite();
                viewItem.count = item.data.reward.value;
                viewItem.claimed = item.data.claimed;
                // Only the unclaimed item at index currentDay is marked current.
                viewItem.current = i == logic.currentDay && !item.data.claimed;
                // Every seventh day is flagged while unclaimed: i = 6 gives (6+1) % 7 == 0, day 7,
                // and i = 13 gives day 14.
                viewItem.superBonus = (i + 1) % 7 == 0 && !item.data.claimed;
                viewItem.dayNumber = i + 1;
                // Days after currentDay that are not claimed are drawn gray.
                viewItem.gray = i > logic.currentDay && !item.data.claimed;
                viewItem.OnClickCallback = OnItemClick;
            }
        }

        public void UpdateHUD()
        {
            gui.hud.UpdateHUD();
        }

        public void OnItemClick(UIBaseViewListItem viewItem)
        {
            // The view item's idx equals the logic item index set in UpdateView. The list is
            // redrawn so claimed, current and gray states follow the unlock.
            logic.Unlock(viewItem.idx);

            UpdateView();
        }

        private bool IconVisible()
        {
            return logic.IsAvailable();
        }
    }
}
