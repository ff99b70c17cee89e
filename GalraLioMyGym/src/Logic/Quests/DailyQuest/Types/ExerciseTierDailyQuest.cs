/*
 * A daily quest that advances one step each time any character finishes an exercise of a given
 * tier, with the tier stored in relatedId. The title picks localized tier and order words by tier,
 * and the secondary icon indexes the exercise-level sprites by tier. Progress arrives through the
 * inherited exercise-ended handler. The hint looks for visitors whose open quest objectives this
 * tier could help and selects one of them through the injected person manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest.Types;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class ExerciseTierDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject] public IPersonManager    PersonManager { get; set; }
        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        public ExerciseTierDailyQuest(global::GalraLio.MyGym.Data.Quests.DailyQuest.DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        public override DailyQuestType DailyQuestType => DailyQuestType.ExerciseTier;

        public override string Title
        {
            get
            {
                string tierName;
                string orderNumber;

                // Tiers 0 and 1 share the first-tier wording. Any value outside 0 to 3 falls back
                // to default wording and logs an error, so a title is still built.
                switch (data.relatedId)
                {
                    case 0:
                    case 1:
                        tierName    = Loc.Get("dailyQuestFirstTierName");
                        orderNumber = Loc.Get("dailyQuestFirstOrderOfOftier");
                        break;
                    case 2:
                        tierName    = Loc.Get("dailyQuestSecondTierName");
                        orderNumber = Loc.Get("dailyQuestSecondOrderOfOftier");
                        break;
                    case 3:
                        tierName    = Loc.Get("dailyQuestThirdTierName");
                        orderNumber = Loc.Get("dailyQuestThirdOrderOfOftier");
                        break;
                    default:
                        tierName    = Loc.Get("dailyQuestDefaultTierName");
                        orderNumber = Loc.Get("dailyQuestDefaultOrderOfOftier");
                        Debug.LogError("Wrong tier type");
                        break;
                }

                return Loc.Get("dailyQuestTypeExerciseTierQuestSubTitle", tierName, orderNumber);
            }
        }

        public override Sprite Icon => View.UI.Icons.General.AnyEquipment;

        /// <summary>
        /// RelatedId is used directly as the sprite index, so it must be within the bounds of the
        /// exercise-level sprite array.
        /// </summary>
        public override Sprite SecondaryIcon => SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array[RelatedId];

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if (RelatedId == exercise?.tier)
            {
                CompleteStep();
            }
        }

        public override QuestHintResult PerformHint()
        {
            // Only visitors that currently have a visitor quest are considered.
            var visitors = PersonManager.persons.Values.OfType<PersonVisitor>()
                .Where(visitor => visitor.visitorQuest != null).ToList();

            var targetVisitors = new System.Collections.Generic.List<PersonVisitor>();

            foreach (var visitor in visitors)
            {
                var objectives = visitor.visitorQuest.Objectives.Where(logic => logic.Completed == false).ToList();
                // Any incomplete Stats objective qualifies a visitor, whichever stat it targets.
                // An incomplete Exercise objective qualifies only when its exercise has this
                // quest's tier. A visitor that passes both checks is added twice.
                if (objectives.Any(logic => logic.Type == global::GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestType.Stats))
                {
                    targetVisitors.Add(visitor);
                }
                if (objectives.Any(logic => logic.Type == global::GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestType.Exercise
                                            && logic.Exercise.tier == this.data.relatedId))
                {
                    targetVisitors.Add(visitor);
                }
            }

            // With no matching visitor, the hint fails with the Error result.
            if (!targetVisitors.Any())
                return QuestHintResult.Error;

            targetVisitors.Shuffle();
            // After shuffling, a visitor who is not training is preferred; if every candidate is
            // training, the first shuffled one is chosen instead.
            var nonTrainingPerson = targetVisitors.FirstOrDefault(visitor => visitor.isTraining == false);

            PersonManager.SelectCharacterRequest(nonTrainingPerson != null ? nonTrainingPerson.id : targetVisitors.First().id);
            WindowHideRequest.Dispatch();
            
            return QuestHintResult.Ok;
        }
    }
}
