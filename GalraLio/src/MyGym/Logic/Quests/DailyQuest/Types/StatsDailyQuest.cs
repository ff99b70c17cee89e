/*
 * Daily quest counting stat points of one exercise type, stored as the related id cast to
 * ExerciseType. When a visitor ends an exercise under an accepted initiator, each positive stat of
 * the exercise goes through OnStatsUp. Only the stat matching the quest adds steps, equal to its
 * value. The hint selects a visitor with a pending objective of that type.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public class StatsDailyQuest : ExerciseBasedDailyQuest
	{
		[Inject]
		public IPersonManager PersonManager { get; set; }
		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }
		
		public override DailyQuestType DailyQuestType { get { return DailyQuestType.Stats; } }

		public override string Title
		{
			get { return Loc.Get("dailyQuestTypeStatsQuestSubTitle", (ExerciseType)data.relatedId); }
		}

		public override UnityEngine.Sprite Icon
		{
			get { return GUICollections.instance.stateSpritesList.array[GUICollections.GetIconIdxForExerciseType((ExerciseType)RelatedId)]; }
		}

		public StatsDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers) {}

		protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			// Exercises by persons who are not visitors never advance this quest.
			if(person is PersonVisitor)
			{
				switch(initiator)
				{
					case ExerciseInitiator.Player:
					case ExerciseInitiator.Auto:
					case ExerciseInitiator.DebugAutoPlay:
					// Trainer-initiated exercises count only when the EndsInOffline flag is clear.
					// Initiators not listed here are ignored.
					case ExerciseInitiator.Trainer when (flags & ExerciseFlags.EndsInOffline) == 0:
						// Missing equipment or exercise is logged with a message naming whichever
						// is null, and the event is dropped.
						if (equipment == null || exercise == null)
						{
							Debug.LogErrorFormat("Statistics:OnPersonEndExercise : {0} {1}", equipment != null ? string.Empty : "equipment is NULL", exercise != null ? string.Empty : "exercise is NULL");
							return;
						}
			
						// The four stats are checked separately. Each positive one is passed to
						// OnStatsUp, which ignores all but the quest's type.
						if(exercise.stats.arms > 0)
						{
							OnStatsUp(ExerciseType.Arms, exercise.stats.arms);
						}
			
						if(exercise.stats.legs > 0)
						{
							OnStatsUp(ExerciseType.Legs, exercise.stats.legs);
						}
			
						if(exercise.stats.cardio > 0)
						{
							OnStatsUp(ExerciseType.Cardio, exercise.stats.cardio);
						}
			
						if(exercise.stats.torso > 0)
						{
							OnStatsUp(ExerciseType.Torso, exercise.stats.torso);
						}
						break;
				}
				
			}
		}

		private void OnStatsUp(ExerciseType type, int value)
		{
			// Example: the quest's related id is (int)ExerciseType.Legs and the exercise gives
			// legs 2, arms 1. Only the legs call matches, so 2 steps are completed.
			if (RelatedId == (int)type)
			{
				CompleteSteps(value);
			}
		}

		public override QuestHintResult PerformHint()
		{
			List<PersonVisitor> visitors = PersonManager.persons.Values.OfType<PersonVisitor>().Where(visitor => visitor.visitorQuest != null).ToList();
			List<PersonVisitor> visitorsWithPendingExerciseTierQuestObjective = new List<PersonVisitor>();

			foreach (PersonVisitor visitor in visitors)
			{
				List<VisitorQuestObjectiveLogic> pendingObjectives = visitor.visitorQuest.Objectives.Where(logic => !logic.Completed).ToList();
				
				// Pending Stats objectives qualify only when their exercise type equals this
				// quest's type.
				bool HasPendingTierStats = pendingObjectives.Any(logic => logic.Type == VisitorQuestType.Stats && (int)logic.ExerciseType == data.relatedId);
				if (HasPendingTierStats)
				{
					visitorsWithPendingExerciseTierQuestObjective.Add(visitor);
				}

				// Pending Exercise objectives qualify when the exercise's stats type equals this
				// quest's type.
				bool HasPendingTierExercise = pendingObjectives.Any(logic => logic.Type == VisitorQuestType.Exercise && (int)logic.Exercise.stats.Type == data.relatedId);
				if (HasPendingTierExercise)
				{
					visitorsWithPendingExerciseTierQuestObjective.Add(visitor);
				}
			}

			if (!visitorsWithPendingExerciseTierQuestObjective.Any())
			{
				return QuestHintResult.Error;
			}
			
			visitorsWithPendingExerciseTierQuestObjective.Shuffle();
			// Selection prefers a visitor who is not training after Shuffle, else the first
			// candidate. Error was already returned if no visitor matched.
			PersonManager.SelectCharacterRequest((visitorsWithPendingExerciseTierQuestObjective.FirstOrDefault(visitor => !visitor.isTraining)?.id) ?? visitorsWithPendingExerciseTierQuestObjective.First().id);
			WindowHideRequest.Dispatch();
			return QuestHintResult.Ok;
		}
	}
}
