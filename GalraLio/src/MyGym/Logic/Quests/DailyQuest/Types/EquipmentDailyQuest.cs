/*
 * Quest for finishing exercises on one equipment type, built on ExerciseBasedDailyQuest by
 * overriding its OnCharacterEndedExerciseEvent hook. Each ended exercise whose equipment type id
 * equals RelatedId completes a step. The hint selects owned equipment of that type when there is
 * one and otherwise opens the shop showing it. The preview is found in the default shop the same
 * way as in EquipmentBasedDailyQuest.
 */
using System.Linq;
using GalraLio.Common.StrangeIoC;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.Assertions;
using Exercise = GalraLio.MyGym.Data.Exercise;
using ExerciseInitiator = GalraLio.MyGym.Data.Person.ExerciseInitiator;
using Resources = UnityEngine.Resources;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class EquipmentDailyQuest : ExerciseBasedDailyQuest
    {
        public EquipmentDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }


        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        public override DailyQuestType DailyQuestType => DailyQuestType.Equipment;

        /// <summary>
        /// The localised equipment name is passed as the only format argument.
        /// </summary>
        public override string Title => Data.Loc.Get("dailyQuestTypeEquipmentQuestSubTitle", new[]
        {
            Data.Loc.Get(data.equipment.locNameId)
        });

        public override Sprite Icon => null;

        public override GameObject Preview
        {
            get
            {
                // Throws NullReferenceException if the target is missing from the default shop,
                // since FirstOrDefault then returns null.
                var estateShopItem = ShoppingProvider.DefaultShop.GetItems<EstateShopItem>()
                    .FirstOrDefault(item => item.Estate.id == data.equipment.id);
                return Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + estateShopItem.MeshPrefab);
            }
        }

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment,
            Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            // The generator stores the equipment id in relatedId for this type. Any person,
            // exercise or initiator on matching equipment counts.
            if (equipment.estateType.id == RelatedId) {
                    CompleteStep();
            }
        }

        public override QuestHintResult PerformHint()
        {
            Equipment equipment = EquipmentManager
                .FindEquipment(data.equipment.id);
            // For owned equipment, open windows are hidden and the found item is selected;
            // otherwise the shop is opened on the target. Both paths report Ok.
            if (equipment != null) {
                WindowHideRequest.Dispatch();
                EquipmentManager.SelectEquipmentRequest(equipment.id);
                return QuestHintResult.Ok;
            }

            WindowWithOptionsRequest.Dispatch(WindowTypes.Shop, new ShopWindowOptions
            {
                Category = ShopItemType.Equipment,
                ShowEstateType = data.equipment
            });
            return QuestHintResult.Ok;
        }
    }
}
