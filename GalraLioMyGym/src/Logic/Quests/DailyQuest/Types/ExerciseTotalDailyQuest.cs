/*
 * Counts every finished exercise toward the quest, since the inherited exercise-end handler calls
 * CompleteStep without checking person, equipment, exercise or flags. The hint builds a list of
 * selectable visitors from PersonManager, asks it to select one and then dispatches a window hide
 * request.
 */
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	/// <summary>
	/// Any exercise by anyone, with or without equipment, advances this quest.
	/// </summary>
	public class ExerciseTotalDailyQuest : ExerciseBasedDailyQuest
	{
		[Inject] public IPersonManager PersonManager { get; set; }
		[Inject] public WindowHideRequest WindowHideRequest { get; set; }

		public ExerciseTotalDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers)
		{
		}

		public override DailyQuestType DailyQuestType => DailyQuestType.ExerciseTotal;

		public override string Title => Loc.Get("dailyQuestTypeExerciseTotalQuestSubTitle");
		public override Sprite Icon => Icons.General.AnyExercise;

		protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, global::GalraLio.MyGym.Data.Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			CompleteStep();
		}

		/// <summary>
		/// Same visitor choice as the visitor quest: a random selectable visitor other than the
		/// current one, preferring one not training.
		/// </summary>
		public override QuestHintResult PerformHint()
		{
			// Excludes the currently selected character, so a successful hint always switches
			// selection to someone else.
			var availableVisitors = PersonManager.persons.Values
				.OfType<PersonVisitor>()
				.Where(visitor => visitor.id != PersonManager.selectedCharacterId)
				.Where(visitor => visitor.isSelectable)
				.ToList();

			// Returning Error on an empty list also guarantees that First() below has an element.
			if (!availableVisitors.Any())
			{
				return QuestHintResult.Error;
			}

			availableVisitors.Shuffle();
			var visitorToHint = availableVisitors.FirstOrDefault(visitor => !visitor.isTraining);
			// If every candidate is training, the first shuffled entry is used instead, so the
			// pick stays random either way.
			var selectedVisitorId = visitorToHint?.id ?? availableVisitors.First().id;
			PersonManager.SelectCharacterRequest(selectedVisitorId);
			WindowHideRequest.Dispatch();
			return QuestHintResult.Ok;
		}
	}
}
