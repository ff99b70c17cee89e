/*
 * Connects juicer quest logic to the shared order icon and to overhead UI. The constructor hooks
 * the icon's drag and drop callbacks and subscribes to storage updates, and OnDestroy must be
 * called to remove that subscription. UpdateOrder fills both slot arrays of the icon from a
 * quest's objectives, comparing the stored juice with each required amount. The arrow shows only
 * when every objective is met. Dropping on the icon, or confirming a shortage purchase that
 * succeeds, asks the logic to complete the selected quest.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationQuestsJuicer : BasePresentationNested<JuiceQuestManager, PresentationQuests>
    {
        private JuicerOrderIcon orderView;
        /// <summary>
        /// Number of objectives in the last uncompleted quest shown; OnDragEnd passes it to the
        /// icon.
        /// </summary>
        private int itemsCount;


        public PresentationQuestsJuicer(JuiceQuestManager logic, PresentationQuests parentFacade) : base(logic,
            parentFacade)
        {
            orderView = JuicerOrderIcon.instance;

            orderView.dropHandler.OnDropCallback = OnDrop;
            orderView.dragHandler.OnDragBeginCallback = OnDragBegin;
            orderView.dragHandler.OnDragEndCallback = OnDragEnd;

            // Drop handling starts switched off.
            orderView.dropHandler.isOn = false;

            StorageUpdatedEvent.Event += OnStorageUpdatedEventEvent;
        }

        public void OnDestroy()
        {
            StorageUpdatedEvent.Event -= OnStorageUpdatedEventEvent;
        }

        /// <summary>
        /// Any change to storage can change whether a juicer's order can be met, so the overhead UI
        /// is refreshed for every quest's juicer.
        /// </summary>
        private void OnStorageUpdatedEventEvent(int countTotal, int capacity, float capacityRatio)
        {
            foreach (var quest in logic.quests)
            {
                parent.characterInteractionProvider.UpdateOverheadUI(quest.JuicerId);
            }
        }
        
        public void UpdateOrder(JuiceQuestLogic quest)
        {
            // A completed quest only hides the primary slots; itemsCopy, the texts and itemsCount
            // keep their previous values.
            if (quest.Completed)
            {
                foreach (var item in orderView.items)
                {
                    item.isOn = false;
                }
                return;
            }

            itemsCount = quest.Objectives.Count;

            UpdateViewItems(orderView.items, quest.Objectives);

            // Only the copy's result sets the arrow; the first call's return value is not used.
            orderView.arrowOn = UpdateViewItems(orderView.itemsCopy, quest.Objectives);
            orderView.rewardCoins.text = quest.Reward.coins.ToString();
            orderView.rewardExp.text = quest.Reward.experience.ToString();
        }

        /// <summary>
        /// Hides slots beyond the objective count and returns true only if every shown objective is
        /// met, so no objectives gives true. With 3 slots and objectives holding 5/4 and 1/2, the
        /// third slot turns off and the result is false.
        /// </summary>
        private bool UpdateViewItems(JuicerOrderIconItem[] viewItems, List<JuiceQuestObjectiveLogic> items)
        {
            var completed = true;
            for (int i = 0; i < viewItems.Length; i++)
            {
                viewItems[i].isOn = i < items.Count;
                if (i < items.Count)
                {
                    completed &= UpdateViewItem(viewItems[i], items[i]);
                }
            }
            return completed;
        }

        private bool UpdateViewItem(JuicerOrderIconItem viewItem, JuiceQuestObjectiveLogic item)
        {
            // The sprite is picked by the juice enum's integer value used as an index into the
            // storage icon list.
            viewItem.sprite = GUICollections.instance.storageIcons.items[(int) item.Juice].sprite;

            var juiceAmount = logic.playerProfile.storage.GetResourcesCount(item.Juice);

            var color = juiceAmount < item.Amount ? "<color=#FF8C8DFF>" : "<color=#B0E727FF>";

            // Builds rich text in the form have/need, wrapped in one color when stock is short and
            // another when it is enough.
            viewItem.amount = color + juiceAmount + "/" + item.Amount + "</color>";
            viewItem.checkerOn = juiceAmount >= item.Amount;
            return juiceAmount >= item.Amount;
        }

        public void BuyShortageOfJuices(JuiceQuestLogic quest)
        {
            var order = quest.Order;
            var shortage = logic.playerProfile.GetShortageCost(order);

            // A null shortage cost means there is nothing to buy, so no dialog opens.
            if (shortage == null) return;

            gui.confirmWithBucks.OnNeedResources2(shortage,
                logic.playerProfile.storage.GetExtraBucksPrice(order, null, true).value, false, true);
            gui.confirmWithBucks.OnOpenShop = () =>
            {
                parent.WindowWithOptionsRequestSignal.Dispatch(
                    WindowTypes.ShopWindow,
                    new BankWindowOptions() {Currency = CurrencyType.Bucks});

                PersistentCore.instance.Analytics.DetailedGameEvent(
                    "Bank Open", "From", "PresentationQuestsJuicer:BuyShortageOfFruits");
            };
            // The quest is completed only if the purchase reports success.
            gui.confirmWithBucks.OnConfirm = () =>
            {
                if (logic.BuyShortageOfJuices(quest))
                {
                    logic.TryCompleteSelectedQuest();
                }
            };
        }

        private void OnDragBegin()
        {
            orderView.OnDragBegin();
        }

        private void OnDragEnd()
        {
            orderView.OnDragEnd(itemsCount);
        }


        private void OnDrop()
        {
            logic.TryCompleteSelectedQuest();
        }
    }
}
