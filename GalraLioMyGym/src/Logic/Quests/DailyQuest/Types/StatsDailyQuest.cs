/*
 * A daily quest that counts the stat points visitors gain from finished exercises, for one
 * exercise type stored in relatedId. The inherited exercise-ended handler filters events by person
 * and initiator. It then raises the quest by the exercise's matching stat value, so one exercise
 * can complete several steps at once. The hint selects a visitor whose open objectives involve
 * that stat.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class StatsDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject]
        public IPersonManager          PersonManager     { get; set; }
        [Inject]
        public WindowHideRequest       WindowHideRequest { get; set; }
        
        

        public StatsDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data,
            modifiers) { }

        public override DailyQuestType DailyQuestType => DailyQuestType.Stats;
        /// <summary>
        /// relatedId is cast to ExerciseType and passed as the format argument of the title text,
        /// and the icon maps the same type to a sprite index.
        /// </summary>
        public override string         Title          => Loc.Get("dailyQuestTypeStatsQuestSubTitle", (ExerciseType)data.relatedId);
        public override Sprite         Icon           => SingletonResource<GUICollections>.instance.stateSpritesList.array[GUICollections.GetIconIdxForExerciseType((ExerciseType)RelatedId)];

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            // Returns early when there is no exercise, the person is not a visitor, or the
            // initiator is not accepted. Player, Auto and DebugAutoPlay are accepted, and Trainer
            // is accepted only when the EndsInOffline flag is not set.
            if (exercise == null || person is PersonVisitor == false ||
                initiator != ExerciseInitiator.Player && initiator != ExerciseInitiator.Auto &&
                initiator != ExerciseInitiator.DebugAutoPlay && (initiator != ExerciseInitiator.Trainer ||
                                                                 (flags & ExerciseFlags.EndsInOffline) == ExerciseFlags.EndsInOffline))
                return;

            // Missing equipment is logged as an error, and the event is dropped without progress.
            if (equipment == null || exercise == null)
            {
                Debug.LogErrorFormat("Statistics:OnPersonEndExercise : {0} {1}", equipment == null ? "equipment is NULL" : "",
                    exercise == null ? "exercise is NULL" : "");
                return;
            }

            // Each stat with a positive value is offered separately. Example: with arms 2, cardio
            // 1 and RelatedId equal to Arms, the quest gets CompleteSteps(2) and the cardio point
            // is ignored.
            if(exercise.stats.arms > 0)   OnStatsUp(ExerciseType.Arms, exercise.stats.arms);
            if(exercise.stats.legs > 0)   OnStatsUp(ExerciseType.Legs, exercise.stats.legs);
            if(exercise.stats.cardio > 0) OnStatsUp(ExerciseType.Cardio, exercise.stats.cardio);
            if(exercise.stats.torso > 0)  OnStatsUp(ExerciseType.Torso, exercise.stats.torso);
        }

        private void OnStatsUp(ExerciseType type, int value)
        {
            if (this.RelatedId == (int)type)
            {
                CompleteSteps(value);
            }
        }

        public override QuestHintResult PerformHint()
        {
            var visitors = PersonManager.persons.Values.OfType<PersonVisitor>()
                .Where(visitor => visitor.visitorQuest != null).ToList();

            var targetVisitors = new System.Collections.Generic.List<PersonVisitor>();

            foreach (var visitor in visitors)
            {
                var objectives = visitor.visitorQuest.Objectives.Where(logic => logic.Completed == false).ToList();
                // A visitor qualifies through an incomplete Stats objective for the same exercise
                // type, or through an incomplete Exercise objective whose exercise's stats type
                // matches. A visitor matching both is added twice.
                if (objectives.Any(logic => logic.Type == global::GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestType.Stats
                                            && (int)logic.ExerciseType == this.data.relatedId))
                {
                    targetVisitors.Add(visitor);
                }
                if (objectives.Any(logic => logic.Type == global::GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestType.Exercise
                                            && (int)logic.Exercise.stats.Type == this.data.relatedId))
                {
                    targetVisitors.Add(visitor);
                }
            }

            if (!targetVisitors.Any())
                return QuestHintResult.Error;

            // Picks a random candidate and prefers one who is not training; the Error result is
            // returned earlier when no visitor qualifies.
            targetVisitors.Shuffle();
            var nonTrainingPerson = targetVisitors.FirstOrDefault(visitor => visitor.isTraining == false);

            PersonManager.SelectCharacterRequest(nonTrainingPerson != null ? nonTrainingPerson.id : targetVisitors.First().id);
            WindowHideRequest.Dispatch();
            return QuestHintResult.Ok;
        }
    }
}
