/*
 * Base for daily quests that advance when a character finishes an exercise. Subscribe attaches the
 * subclass handler to the static ended-exercise event and Unsubscribe detaches it. Each subclass
 * decides in its handler whether to complete steps, and how many.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public abstract class ExerciseBasedDailyQuest : DailyQuest
    {
        public override void Subscribe()
        {
            // Calling this twice without Unsubscribe registers the handler twice, so each ended
            // exercise would be handled twice.
            CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
        }

        public override void Unsubscribe()
        {
            CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
        }

        protected abstract void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);
        
        protected ExerciseBasedDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers) {}
    }
}
