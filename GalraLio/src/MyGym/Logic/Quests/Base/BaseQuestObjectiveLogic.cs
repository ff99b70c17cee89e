/*
 * Tracks progress on one quest objective by counting done iterations against a goal kept in a
 * shared data object. When the goal is reached it raises a completion callback. The step methods
 * add progress, clamp it to the goal and then call the private completion routine. Subclasses read
 * and update the same data object and may override the reward and the counters.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public abstract class BaseQuestObjectiveLogic<QuestObjectiveDataT> where QuestObjectiveDataT : BaseQuestObjectiveData
    {
        public delegate void OnObjectiveCompleted(BaseQuestObjectiveLogic<QuestObjectiveDataT> quest);
        /// <summary>
        /// The owner must assign this before steps are taken; if it is still null when the goal is
        /// reached, completion only logs an error.
        /// </summary>
        public OnObjectiveCompleted OnObjectiveCompletedCallback;

        protected QuestObjectiveDataT data;

        public BaseQuestObjectiveLogic(QuestObjectiveDataT data)
        {
            this.data = data;
        }

        public virtual bool Completed
        {
            get
            {
                // Uses greater-or-equal, so a goal of zero or less counts as completed from the
                // start.
                return data.iterationsDone >= data.iterationsGoal;
            }
        }

        public virtual QuestReward Reward
        {
            get
            {
                return default(QuestReward);
            }
        }

        public virtual int IterationsGoal
        {
            get
            {
                return data.iterationsGoal;
            }
        }

        public virtual int IterationsDone
        {
            get
            {
                return data.iterationsDone;
            }
        }

        public virtual int IterationsLeft
        {
            get
            {
                return data.iterationsGoal - data.iterationsDone;
            }
        }

        public void CompleteStep()
        {
            ++data.iterationsDone;
            // Clamping keeps IterationsLeft at zero. For example, with goal 3 and done 3, one more
            // step stays at 3, and the callback runs again on each such call.
            if (data.iterationsDone > IterationsGoal)
            {
                data.iterationsDone = IterationsGoal;
            }

            if (Completed)
            {
                Complete();
            }
        }

        public void CompleteAllSteps()
        {
            CompleteSteps(IterationsGoal);
        }

        public void CompleteSteps(int steps)
        {
            // Only the upper bound is clamped. For example, goal 5, done 4 and steps 3 gives 7,
            // which is stored as 5.
            data.iterationsDone += steps;
            if (data.iterationsDone > IterationsGoal)
            {
                data.iterationsDone = IterationsGoal;
            }

            if (Completed)
            {
                Complete();
            }
        }

        public QuestObjectiveDataT GetData()
        {
            return data;
        }

        private void Complete()
        {
            // Checks Completed again so the callback only runs for an objective whose done count
            // has reached the goal.
            if (Completed)
            {
                if (OnObjectiveCompletedCallback != null)
                {
                    OnObjectiveCompletedCallback(this);
                }
                else
                {
                    UnityEngine.Debug.LogError("OnObjectiveCompletedCallback is NULL");
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Trying to complete uncompleted objective");
            }
        }
    }
}
