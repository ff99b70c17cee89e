/*
 * Daily quest counting exercises of one tier, with the tier number kept in the related id. Any
 * ended exercise whose tier equals it completes one step. The hint looks through visitors that
 * have a visitor quest and selects one whose unfinished objectives qualify.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public class ExerciseTierDailyQuest : ExerciseBasedDailyQuest
	{
		[Inject]
		public IPersonManager PersonManager { get; set; }
		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }
		
		public override DailyQuestType DailyQuestType { get { return DailyQuestType.ExerciseTier; } }

		public override string Title
		{
			get
			{
				string tierName;
				string orderOfTier;
				// Tiers 1 to 3 have their own name and ordinal keys. Any other value logs an error
				// but still builds a title from the default keys.
				switch (data.relatedId)
				{
					case 1:
						tierName = Loc.Get("dailyQuestFirstTierName");
						orderOfTier = Loc.Get("dailyQuestFirstOrderOfOftier");
						break;
					case 2:
						tierName = Loc.Get("dailyQuestSecondTierName");
						orderOfTier = Loc.Get("dailyQuestSecondOrderOfOftier");
						break;
					case 3:
						tierName = Loc.Get("dailyQuestThirdTierName");
						orderOfTier = Loc.Get("dailyQuestThirdOrderOfOftier");
						break;
					default:
						tierName = Loc.Get("dailyQuestDefaultTierName");
						orderOfTier = Loc.Get("dailyQuestDefaultOrderOfOftier");
						Debug.LogError("Wrong tier type");
						break;
				}
				return Loc.Get("dailyQuestTypeExerciseTierQuestSubTitle", tierName, orderOfTier);
			}
		}

		public override UnityEngine.Sprite Icon
		{
			// The related id is used directly as the index into the tier sprite array, so it must
			// lie within that array's bounds.
			get { return GUICollections.instance.exerciseLevelSpritesList.array[RelatedId]; }
		}

		public ExerciseTierDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers) {}

		protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			if (RelatedId == exercise.tier)
			{
				CompleteStep();
			}
		}

		public override QuestHintResult PerformHint()
		{
			List<PersonVisitor> visitors = PersonManager.persons.Values.OfType<PersonVisitor>().Where(visitor => visitor.visitorQuest != null).ToList();
			List<PersonVisitor> visitorsWithPendingExerciseTierQuestObjective = new List<PersonVisitor>();

			foreach (PersonVisitor visitor in visitors)
			{
				// Only objectives not yet completed are considered; a visitor whose objectives are
				// all done adds nothing.
				List<VisitorQuestObjectiveLogic> pendingObjectives = visitor.visitorQuest.Objectives.Where(logic => !logic.Completed).ToList();
				
				// Any pending Stats objective qualifies the visitor, whatever its exercise type or
				// tier.
				bool HasPendingTierStats = pendingObjectives.Any(logic => logic.Type == VisitorQuestType.Stats);
				if (HasPendingTierStats)
				{
					visitorsWithPendingExerciseTierQuestObjective.Add(visitor);
				}

				// A pending Exercise objective qualifies only if its exercise is of this quest's
				// tier. A visitor matching both checks is added twice.
				bool HasPendingTierExercise = pendingObjectives.Any(logic => logic.Type == VisitorQuestType.Exercise && logic.Exercise.tier == data.relatedId);
				if (HasPendingTierExercise)
				{
					visitorsWithPendingExerciseTierQuestObjective.Add(visitor);
				}
			}

			// With no candidate, the hint returns Error and nothing is selected.
			if (!visitorsWithPendingExerciseTierQuestObjective.Any())
			{
				return QuestHintResult.Error;
			}

			visitorsWithPendingExerciseTierQuestObjective.Shuffle();
			// After Shuffle, the first visitor who is not training is selected. If all candidates
			// are training, the first in the list is selected instead.
			PersonManager.SelectCharacterRequest((visitorsWithPendingExerciseTierQuestObjective.FirstOrDefault(visitor => !visitor.isTraining)?.id) ?? visitorsWithPendingExerciseTierQuestObjective.First().id);
			WindowHideRequest.Dispatch();
			return QuestHintResult.Ok;
		}
	}
}
