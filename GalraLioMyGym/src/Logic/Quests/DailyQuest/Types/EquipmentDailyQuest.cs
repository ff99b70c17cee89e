/*
 * Makes a daily quest that advances whenever an exercise ends on equipment whose estate type id
 * equals RelatedId. Its title and icon come from the configured equipment's localisation id. Its
 * hint either selects a matching piece already owned or opens the shop at the equipment category
 * for that estate type.
 */
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public class EquipmentDailyQuest : ExerciseBasedDailyQuest
	{
		[Inject] public ShoppingProvider ShoppingProvider { get; set; }
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public IResourcesProvider ResourcesProvider { get; set; }
		[Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
		[Inject] public WindowHideRequest WindowHideRequest { get; set; }

		public EquipmentDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers)
		{
		}

		public override DailyQuestType DailyQuestType => DailyQuestType.Equipment;

		public override string Title => Loc.Get("dailyQuestTypeEquipmentQuestSubTitle", Loc.Get(data.equipment.locNameId));
		public override Sprite Icon => ResourcesProvider.GetEquipmentIcon(data.equipment.locNameId);

		/// <summary>
		/// Only the equipment is checked. The person, exercise, initiator and flags do not affect
		/// whether a step is completed.
		/// </summary>
		protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, global::GalraLio.MyGym.Data.Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			if (equipment?.estateType.id == RelatedId)
			{
				CompleteStep();
			}
		}

		/// <summary>
		/// If equipment with the configured id exists, open windows are hidden and that piece is
		/// selected. Otherwise the shop opens at the equipment category showing this estate type.
		/// Both branches report success.
		/// </summary>
		public override QuestHintResult PerformHint()
		{
			Equipment equipment = EquipmentManager.FindEquipment(data.equipment.id);
			if (equipment != null)
			{
				WindowHideRequest.Dispatch();
				EquipmentManager.SelectEquipmentRequest(equipment.id);
				return QuestHintResult.Ok;
			}

			WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions
			{
				Category = ShopItemType.Equipment,
				ShowEstateType = data.equipment,
			});
			return QuestHintResult.Ok;
		}
	}
}
