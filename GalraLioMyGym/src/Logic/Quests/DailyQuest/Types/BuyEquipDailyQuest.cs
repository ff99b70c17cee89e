/*
 * A daily quest that advances one step whenever equipment of a configured type is bought; its hint
 * opens the shop on that type. Subscribe hooks the injected purchase signal, Unsubscribe releases
 * it, and PerformHint dispatches a window request.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class BuyEquipDailyQuest : EquipmentBasedDailyQuest
    {
        [Inject] public EquipDecorBought         EquipDecorBought          { get; set; }
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public BuyEquipDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }

        public override DailyQuestType DailyQuestType => DailyQuestType.BuyEquip;
        /// <summary>
        /// The localized name of the target equipment type is inserted into the title text.
        /// </summary>
        public override string Title => Loc.Get("daiyleQuestbuyEquip", Loc.Get(data.equipment.locNameId));

        public override void Subscribe()
        {
            EquipDecorBought.AddListener(OnEquipBought);
        }
        
        private void OnEquipBought(Equipment equipment)
        {
            // Matching uses the bought item's estate type id, not the item's own id, so any piece
            // of the configured type counts.
            if (equipment.estateType.id == this.data.equipment.id)
            {
                CompleteStep();
            }
        }

        public override void Unsubscribe()
        {
            // The null-conditional call lets Unsubscribe run even if the signal was never
            // injected.
            EquipDecorBought?.RemoveListener(OnEquipBought);
        }

        public override QuestHintResult PerformHint()
        {
            WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions
            {
                Category = ShopItemType.Equipment,
                ShowEstateType =  this.data.equipment
            });  
            // Opening the shop always counts as a performed hint.
            return QuestHintResult.Ok;
        }
    }
}
