/*
 * Tracks one sport objective with a fixed iteration goal taken from its data. Progress can come
 * from a getter passed to the constructor, whose result is clamped to the goal. Without a getter,
 * the base class's count is used. Objectives sort by goal, largest first.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Quests.SportQuest
{
    public class SportObjectiveLogic<TObjectiveLogic> : BaseQuestObjectiveLogic<TObjectiveLogic>,
        IComparable<SportObjectiveLogic<TObjectiveLogic>> where TObjectiveLogic : SportObjectiveData
    {
        /// <summary>
        /// Called with this objective each time IterationsDone is read, so progress is computed on
        /// demand and not stored.
        /// </summary>
        public delegate int IterationsDoneGetter(SportObjectiveLogic<TObjectiveLogic> objective);

        private IterationsDoneGetter iterationsDoneGetter;

        public SportObjectiveLogic(TObjectiveLogic data, IterationsDoneGetter iterationsDoneGetter) : base(data)
        {
            this.iterationsDoneGetter = iterationsDoneGetter;
        }


        public override int IterationsGoal
        {
            get { return data.iterationsGoal; }
        }

        public override int IterationsDone
        {
            get
            {
                // The clamp keeps the result within 0 to the goal: with a goal of 10, a getter
                // result of 14 gives 10 and a result of -3 gives 0.
                return iterationsDoneGetter == null
                    ? base.IterationsDone
                    : Math.Max(0, Math.Min(IterationsGoal, iterationsDoneGetter(this)));
            }
        }


        public SportsmanType sportsmanType
        {
            get { return data.sportsmanType; }
        }

        /// <summary>
        /// Subtracts this goal from the other's, which sorts in descending order: goals 5 and 8
        /// sort as 8, then 5.
        /// </summary>
        public int CompareTo(SportObjectiveLogic<TObjectiveLogic> other)
        {
            return other.IterationsGoal - IterationsGoal;
        }
    }
}
