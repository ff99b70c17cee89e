/*
 * A sport quest objective whose goal comes from its data and whose progress may come from a
 * supplied callback.
 */
using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;

namespace GalraLio.MyGym.Logic.Quests.SportQuest
{
    public class SportObjectiveLogic<TObjectiveLogic> : global::GalraLio.MyGym.Logic.Quests.Base.BaseQuestObjectiveLogic<TObjectiveLogic>, IComparable<SportObjectiveLogic<TObjectiveLogic>>
        where TObjectiveLogic : SportObjectiveData
    {
        public delegate int IterationsDoneGetter(SportObjectiveLogic<TObjectiveLogic> objective);

        private IterationsDoneGetter iterationsDoneGetter;

        public override int IterationsGoal => data.iterationsGoal;


        /// <summary>
        /// A result from a supplied getter is clamped to the range 0 to goal: with goal 5, a getter
        /// returning 7 gives 5 and one returning -2 gives 0. Without a getter, the base count is
        /// used.
        /// </summary>
        public override int IterationsDone => iterationsDoneGetter != null
            ? Math.Max(0, Math.Min(IterationsGoal, iterationsDoneGetter(this)))
            : base.IterationsDone;

        public SportsmanType sportsmanType => data.sportsmanType;

        public SportObjectiveLogic(TObjectiveLogic data, IterationsDoneGetter iterationsDoneGetter) : base(data)
        {
            this.iterationsDoneGetter = iterationsDoneGetter;
        }

        public int CompareTo(SportObjectiveLogic<TObjectiveLogic> other)
        {
            // Orders objectives by descending goal: comparing goal 3 with goal 10 returns 7, so
            // the goal-10 objective sorts first.
            return other.IterationsGoal - this.IterationsGoal;
        }
    }
}
