/*
 * Quest completed by buying the equipment type stored in data.equipment. Subscribe hooks the
 * EquipDecorBought signal, and each bought item whose estate type id matches counts as a step. The
 * hint opens the shop on the equipment category with that item shown and reports Ok.
 */
using GalraLio.Common.StrangeIoC;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using Loc = GalraLio.MyGym.Data.Loc;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class BuyEquipDailyQuest : EquipmentBasedDailyQuest
    {
        public BuyEquipDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        [Inject]
        public EquipDecorBought EquipDecorBought { get; set; }
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        public override DailyQuestType DailyQuestType => DailyQuestType.BuyEquip;
        /// <summary>
        /// Uses the target equipment's localised name as the format argument.
        /// </summary>
        public override string Title => Loc.Get("daiyleQuestbuyEquip", Loc.Get(data.equipment.locNameId));
        public override Sprite Icon => null;

        public override void Subscribe()
        {
            EquipDecorBought.AddListener(OnEquipBought);
        }

        private void OnEquipBought(Equipment equipment)
        {
            // Matches by estate type id, so any bought instance of the target type counts, not one
            // particular object.
            if (equipment.estateType.id == data.equipment.id) {
                CompleteStep();
            }
        }

        public override void Unsubscribe()
        {
            // The null-conditional lets Unsubscribe run even if the signal was never injected.
            EquipDecorBought?.RemoveListener(OnEquipBought);
        }

        public override QuestHintResult PerformHint()
        {
            WindowWithOptionsRequest.Dispatch(WindowTypes.Shop, new ShopWindowOptions
            {
                Category = ShopItemType.Equipment,
                ShowEstateType = data.equipment
            });
            return QuestHintResult.Ok;
        }
    }
}
