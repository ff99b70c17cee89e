/*
 * Base for daily quests driven by the end of an exercise. Subscribe and Unsubscribe attach and
 * detach one handler on the static CharacterEndedExerciseEvent, and each subclass decides in that
 * handler whether progress is made.
 */
#region

using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;

#endregion

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public abstract class ExerciseBasedDailyQuest : DailyQuest
    {
        protected ExerciseBasedDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data,
            modifiers) { }

        /// <summary>
        /// The static event holds a delegate to this instance, so every Subscribe needs a matching
        /// Unsubscribe or the quest keeps receiving events.
        /// </summary>
        public override void Subscribe()   { CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent; }

        public override void Unsubscribe() { CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent; }

        protected abstract void OnCharacterEndedExerciseEvent(Person          person, Equipment     equipment, Exercise exercise, ExerciseInitiator initiator,
            ExerciseFlags flags);
    }
}
