/*
 * Presenter for juicer orders, nested under the quests presenter. It shows a quest's juice
 * objectives on the shared order icon and colors each have/need count from storage. A drop on that
 * icon becomes an attempt to complete the selected quest. The constructor subscribes to a static
 * storage event that refreshes every quest's juicer overhead UI; OnDestroy removes that
 * subscription. BuyShortageOfJuices opens a confirmation for missing juices; confirming buys them
 * and then retries completion.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationQuestsJuicer : BasePresentationNested<JuiceQuestManager, PresentationQuests>
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IStorage Storage { get; set; }
        private JuicerOrderIcon orderView;

        /// <summary>
        /// Objective count of the last open order, passed to the icon when a drag ends.
        /// </summary>
        private int itemsCount = 0;
        public PresentationQuestsJuicer(JuiceQuestManager logic, PresentationQuests parentFacade) : base(logic, parentFacade)
        {
            orderView = JuicerOrderIcon.instance;
            orderView.dropHandler.OnDropCallback = OnDrop;
            orderView.dragHandler.OnDragBeginCallback = OnDragBegin;
            orderView.dragHandler.OnDragEndCallback = OnDragEnd;
            orderView.dropHandler.isOn = false;
            // Paired with the removal in OnDestroy, which must be called for this presenter to
            // stop receiving storage updates.
            StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.Event += OnStorageUpdatedEventEvent;
        }

        public void OnDestroy()
        {
            StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.Event -= OnStorageUpdatedEventEvent;
        }

        /// <summary>
        /// The arguments are unused; any storage change refreshes the overhead UI of each quest's
        /// juicer.
        /// </summary>
        private void OnStorageUpdatedEventEvent(int countTotal, int capacity, float capacityRatio)
        {
            foreach (JuiceQuestLogic juiceQuestLogic in logic.Quests)
            {
                parent.characterInteractionProvider.UpdateOverheadUi(juiceQuestLogic.JuicerId);
            }
        }

        public void UpdateOrder(JuiceQuestLogic quest)
        {
            // A completed quest hides every main icon item and returns, leaving the copy row and
            // the arrow as they were.
            if (quest.Completed)
            {
                foreach (JuicerOrderIconItem item in orderView.items)
                    item.isOn = false;
                return;
            }

            itemsCount = quest.Objectives.Count;
            // Both rows are filled from the same objectives, but only the copy row's result drives
            // the arrow. It is true when every shown objective has enough juice in storage.
            UpdateViewItems(orderView.items, quest.Objectives);

            bool canRewardClaimed = UpdateViewItems(orderView.itemsCopy, quest.Objectives);
            orderView.arrowOn = canRewardClaimed;
            orderView.GetComponentInChildren<QuestRewardView>(true).SetRewards(quest.Reward);
        }

        private bool UpdateViewItems(JuicerOrderIconItem[] viewItems, System.Collections.Generic.List<JuiceQuestObjectiveLogic> items)
        {
            bool allComplete = true;
            for (int i = 0; i < viewItems.Length; i++)
            {
                // Slots beyond the objective count are switched off and excluded from the result;
                // for example, 4 slots and 2 objectives leave slots 2 and 3 hidden.
                viewItems[i].isOn = i < items.Count;
                if (i < items.Count)
                    allComplete &= UpdateViewItem(viewItems[i], items[i]);
            }

            return allComplete;
        }

        private bool UpdateViewItem(JuicerOrderIconItem viewItem, JuiceQuestObjectiveLogic item)
        {
            viewItem.sprite = Storable.GetIcon(item.Juice);
            int have = Storage.GetResourcesCount(item.Juice);
            // Green when storage covers the amount, red otherwise; for example, holding 3 of 5
            // needed shows a red 3/5 with no check mark.
            string mask = have >= item.Amount ? "<color=#B0E727FF>" : "<color=#FF8C8DFF>";
            viewItem.amount = mask + have + "/" + item.Amount + "</color>";
            viewItem.checkerOn = have >= item.Amount;

            return have >= item.Amount;
        }

        public void BuyShortageOfJuices(JuiceQuestLogic quest)
        {
            // Price and its shortage of all needed in quest juices
            ItemPrice priceOfFruits = quest.Order.ToItemPrice();
            // Only a non-null shortage opens the dialog; otherwise the method does nothing.
            ItemPrice fruitsPriceShortage = PlayerProfile.GetPriceShortage(priceOfFruits);
            
            if (fruitsPriceShortage != null)
            {
                // The extra bucks price is computed from the full order price, not from the
                // shortage alone.
                gui.confirmWithBucks.OnNeedResources2(fruitsPriceShortage,
                    Storage.GetExtraBucksPrice(priceOfFruits).value);

                gui.confirmWithBucks.OnOpenShop = () =>
                {
                    // The shop route opens the bank on the FitBucks currency and logs an analytics
                    // event naming this source.
                    parent.WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.Bank(),
                        new BankWindowOptions() { Currency = Logic.Currencies.CurrencyType.FitBucks });

                    parent.Analytics.DetailedGameEvent("Bank Open", "From",
                        "PresentationQuestsJuicer:BuyShortageOfFruits");
                };
                gui.confirmWithBucks.OnConfirm = () =>
                {
                    if (logic.BuyShortageOfJuices(quest))
                    {
                        // Returns whether player could buy nor not, we can't complete quest for bought resources just in this method
                        logic.TryCompleteSelectedQuest();
                    }
                };
            }
        }

        private void OnDragBegin()
        {
            orderView.OnDragBegin();
        }

        private void OnDragEnd()
        {
            // Passes the stored objective count of the last shown open order to the icon.
            orderView.OnDragEnd(itemsCount);
        }

        private void OnDrop()
        {
            // Tries to complete whichever quest the logic currently has selected.
            logic.TryCompleteSelectedQuest();
        }
    }

}
