/*
 * Represents one lane quest whose objectives each ask for sportsmen of a single type. It exposes
 * the data's type id and rewards, reports which sportsman types fall short of their goals, can
 * force itself to completion, and orders quests by the total number of sportsmen they request.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Sport;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
    public class SingleSportLaneQuest : BaseQuestLogicWithObjectives<SingleSportLaneQuest, SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>, System.IComparable<SingleSportLaneQuest>
    {
        #region Constructors

        //----------------------------------------------------
        public SingleSportLaneQuest( SportLaneQuestData data ) : base( data ) { }

        #endregion


        #region Methods

        //----------------------------------------------------
        public SportsmanCostUnit[] GetSporsmenShortage( LogicSportsmen sportsmanManager )
        {
            // Keeps objectives whose IterationsGoal exceeds the count of that type in the Idle,
            // Entering or ExerciseComplete state. Types that already have enough sportsmen produce
            // no entry.
            var inshortObjectives = Objectives.Where( o => o.IterationsGoal > sportsmanManager.GetSportsmanCount( o.sportsmanType, null, new PersonState[] { PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete } ) ).ToArray();
            var shortage = new SportsmanCostUnit[inshortObjectives.Length];
            for ( int i = 0; i < inshortObjectives.Length; i++ )
            {
                int currentCount = sportsmanManager.GetSportsmanCount( inshortObjectives[i].sportsmanType, null, new PersonState[] { PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete } );
                shortage[i].sportsmanType = inshortObjectives[i].sportsmanType;
                // Example: goal 6 with 4 sportsmen available records a count of 2.
                shortage[i].count = inshortObjectives[i].IterationsGoal - currentCount;
            }
            return shortage;
        }

        #endregion


        #region Properties

        public string questTypeId
        {
            get { return data.questTypeId; }
            set { data.questTypeId = value; }
        }

        public SportQuestReward[] rewards
        {
            get { return data.rewards; }
        }

        #endregion


        #region Completion methods

        //----------------------------------------------------
        public void ForceComplete()
        {
            // Each pass completes ten steps of the current objective and repeats until the quest
            // reports Completed.
            while ( !Completed )
            {
                CurrentObjective.CompleteSteps( 10 );
            }
        }
        #endregion


        #region Objective methods

        //----------------------------------------------------
        /// <summary>
        /// Adds an objective to the quest
        /// </summary>
        public new void AddObjective( SportObjectiveLogic<SportObjectiveData> objectiveLogic )
        {
            base.AddObjective( objectiveLogic );
        }
        #endregion


        #region Comparison

        public int CompareTo( SingleSportLaneQuest other )
        {
            // Difference of the total IterationsGoal sums. Totals of 8 and 5 give 3, so sorting
            // puts quests with smaller demands first.
            return Objectives.Sum( o => o.IterationsGoal ) - other.Objectives.Sum( o => o.IterationsGoal );
        }
        
        #endregion
    }
}
