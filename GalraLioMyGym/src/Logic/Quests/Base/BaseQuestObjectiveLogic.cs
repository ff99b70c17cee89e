/*
 * Tracks one objective's progress toward its goal and reports completion to its owning quest
 * through a callback set by the quest. CompleteSteps adds progress capped at the goal, and once
 * the goal is reached Complete invokes the callback. Coin and experience rewards are zero unless a
 * subclass overrides them.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data.Quests;
using System;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public abstract class BaseQuestObjectiveLogic<QuestObjectiveDataT>
        where QuestObjectiveDataT : BaseQuestObjectiveData

	{
        public delegate void OnObjectiveCompleted(BaseQuestObjectiveLogic<QuestObjectiveDataT> quest);
        public OnObjectiveCompleted OnObjectiveCompletedCallback;

        protected QuestObjectiveDataT data;

        public virtual bool Completed => data.iterationsDone >= data.iterationsGoal;

        public virtual int CoinsReward =>
            0;
    
        public virtual int ExperienceReward =>
            0;

        public virtual int IterationsGoal =>
            data.iterationsGoal;

        public virtual int IterationsDone =>
            data.iterationsDone;

        /// <summary>
        /// Example: goal 10 and done 4 give 6 left; this is 0 once the goal is reached.
        /// </summary>
        public virtual int IterationsLeft =>
            data.iterationsGoal - data.iterationsDone;

        public BaseQuestObjectiveLogic(QuestObjectiveDataT data)
        {
            this.data = data;
        }
        
        public virtual void CompleteSteps(int steps)
        {
            // Example: goal 5, done 3, steps 4 gives 5 rather than 7; each further call at the
            // goal invokes the callback again.
            data.iterationsDone = Math.Min(IterationsGoal, data.iterationsDone + steps);

            if (Completed)
                Complete();
        }
        

        public QuestObjectiveDataT GetData()
        {
            return data;
        }

        void Complete()
        {
            if (!Completed)
            {
                Debug.LogError("Trying to complete uncompleted objective");
                return;
            }
                
            // A missing callback is logged instead of thrown, so progress is still recorded.
            if (OnObjectiveCompletedCallback != null) OnObjectiveCompletedCallback.Invoke(this);
               else Debug.LogError("OnObjectiveCompletedCallback is NULL");
        }
	}
}
