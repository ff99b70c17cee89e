/*
 * Adds a shortage check to a lane quest. Sportsmen who are idle, entering or done with an exercise
 * are counted per objective type. Each objective whose iteration goal exceeds that count is
 * reported with the number still missing.
 */
using System.Linq;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
    public class SingleSportLaneQuest : SportQuest<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
    {
        public SingleSportLaneQuest(SportLaneQuestData data) : base(data)
        {
        }

        /// <summary>
        /// Returns an empty array when every objective is covered. For example, an objective with
        /// goal 5 and 3 available sportsmen of its type yields count 2.
        /// </summary>
        public SportsmanCostUnit[] GetSporsmenShortage(LogicSportsmen sportsmanManager)
        {
            // Sportsmen busy in any other state do not count toward an objective, even if they are
            // of the right type.
            var notEnoughObjectives =
                Objectives.Where(
                    o =>
                        o.IterationsGoal > sportsmanManager.GetSportsmanCount(o.sportsmanType, null, new[] { PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete })).ToArray();
            var result = new SportsmanCostUnit[notEnoughObjectives.Length];

            for (int i = 0; i < notEnoughObjectives.Length; i++)
            {
                // The count is queried again for each short objective so that the difference
                // matches the filter above.
                var currentCount = sportsmanManager.GetSportsmanCount(notEnoughObjectives[i].sportsmanType, null, new[] { PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete });
                result[i].sportsmanType = notEnoughObjectives[i].sportsmanType;
                result[i].count = notEnoughObjectives[i].IterationsGoal - currentCount;
            }

            return result;
        }
    }
}
