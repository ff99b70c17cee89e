/*
 * Wraps sport quest data as a quest made of sport objectives, exposing the type id and the rewards
 * from the data. ForceComplete drives the current objective forward until the base class reports
 * the quest as completed. Quests compare by the total of their objectives' iteration goals, so
 * sorting puts the smallest total workload first.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Quests.SportQuest
{
    public class SportQuest<TQuestData, TObjectiveLogic, TObjectiveData> : BaseQuestLogicWithObjectives<SportQuest<TQuestData, TObjectiveLogic, TObjectiveData>, TQuestData,
            TObjectiveLogic, TObjectiveData>, IComparable<SportQuest<TQuestData, TObjectiveLogic, TObjectiveData>>
        where TQuestData : SportQuestData
        where TObjectiveLogic : SportObjectiveLogic<TObjectiveData>
        where TObjectiveData : SportObjectiveData
    {
        public string questTypeId
        {
            get { return data.questTypeId; }
            set { data.questTypeId = value; }
        }

        public SportQuestReward[] rewards
        {
            get { return data.rewards; }
        }

        public SportQuest(TQuestData data) : base(data)
        {
        }

        /// <summary>
        /// Each pass completes 10 steps on whichever objective is current, so the loop moves
        /// through the objectives in turn until Completed turns true.
        /// </summary>
        public void ForceComplete()
        {
            while (!Completed)
            {
                var currentObjective = CurrentObjective;
                currentObjective.CompleteSteps(10);
            }
        }

        /// <summary>
        /// Hides the base member; calls made through this type resolve here and forward unchanged.
        /// </summary>
        public new void AddObjective(TObjectiveLogic objectiveLogic)
        {
            base.AddObjective(objectiveLogic); 
        }
        
        public int CompareTo(SportQuest<TQuestData, TObjectiveLogic, TObjectiveData> other)
        {
            // Compares by the sum of the goals: totals 3+4=7 against 10 give -3, so the first
            // quest sorts earlier.
            return Objectives.Sum(o => o.IterationsGoal) - other.Objectives.Sum(o => o.IterationsGoal);
        }
    }
}
