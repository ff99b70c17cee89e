/*
 * Daily quest that completes one step for every ended exercise, with no check on person, exercise
 * or initiator. Its hint picks a visitor to select other than the one already selected.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Icons;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public class ExerciseTotalDailyQuest : ExerciseBasedDailyQuest
	{
		[Inject]
		public IPersonManager PersonManager { get; set; }
		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }
		
		public override DailyQuestType DailyQuestType { get { return DailyQuestType.ExerciseTotal; } }

		public override string Title
		{
			get { return Loc.Get("dailyQuestTypeExerciseTotalQuestSubTitle"); }
		}

		public override UnityEngine.Sprite Icon
		{
			get { return General.AnyExercise; }
		}

		public ExerciseTotalDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers) {}

		protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			CompleteStep();
		}

		public override QuestHintResult PerformHint()
		{
			// Candidates are selectable visitors other than the currently selected character, so
			// the hint always moves selection to a different visitor.
			List<PersonVisitor> selectablePersons = PersonManager.persons.Values.OfType<PersonVisitor>().Where(visitor => visitor.id != PersonManager.selectedCharacterId).Where(visitor => visitor.isSelectable).ToList();
			// If the only selectable visitor is the current one, or none are selectable, the hint
			// returns Error.
			if (!selectablePersons.Any())
			{
				return QuestHintResult.Error;
			}

			selectablePersons.Shuffle();
			// After Shuffle, a visitor who is not training is preferred, falling back to the first
			// candidate; the window is then hidden.
			PersonManager.SelectCharacterRequest((selectablePersons.FirstOrDefault(visitor => !visitor.isTraining)?.id) ?? selectablePersons.First().id);
			WindowHideRequest.Dispatch();
			return QuestHintResult.Ok;
		}
	}
}
