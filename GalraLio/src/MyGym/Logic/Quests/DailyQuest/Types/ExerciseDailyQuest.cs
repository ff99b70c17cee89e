/*
 * Daily quest tied to one specific exercise. It completes a step each time any character ends an
 * exercise whose id equals the quest's related id. Its hint either selects equipment for that
 * exercise or opens the shop on it.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;

using UnityEngine.Assertions;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public class ExerciseDailyQuest : ExerciseBasedDailyQuest
	{
		[Inject]
		public ShoppingProvider ShoppingProvider { get; set; }
		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }
		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }

		public override DailyQuestType DailyQuestType { get { return DailyQuestType.Exercise; } }

		public override string Title
		{
			// The localized exercise name is passed as the argument of the subtitle format.
			get { return Loc.Get("dailyQuestTypeExerciseQuestSubTitle", Loc.Get(data.exercise.locNameId)); }
		}

		public override UnityEngine.Sprite Icon
		{
			get { return GUICollections.instance.exerciseSpritesList.array[Exercise.icon]; }
		}

		public ExerciseDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers) {}

		protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			if (RelatedId == exercise.id)
			{
				CompleteStep();
			}
		}

		public override QuestHintResult PerformHint()
		{
			// Looks up equipment matching the id of the exercise's required equipment type; if
			// none is found, the hint falls through to the shop.
			Equipment equipment = EquipmentManager.FindEquipment(data.exercise.equipment.id, null);
			if (equipment != null)
			{
				EquipmentManager.SelectEquipmentRequest(equipment.id);
				WindowHideRequest.Dispatch();
				return QuestHintResult.Ok;
			}

			// Opens the main shop on the equipment category, pointed at the equipment type the
			// exercise needs; this path also returns an Ok result.
			WindowWithOptionsRequest.Dispatch(WindowTypes.Shop_Main, new ShopWindowOptions
			{
				Category = ShopItemType.Equipment,
				ShowEstateType = data.exercise.equipment
			});
			return QuestHintResult.Ok;
		}
	}
}
