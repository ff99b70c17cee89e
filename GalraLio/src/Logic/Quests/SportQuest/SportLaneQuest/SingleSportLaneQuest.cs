/*
 * Works out which sportsmen a lane quest still lacks: each objective's iteration goal is compared
 * with the number of sportsmen of its type who are idle, entering or done exercising, and the gap
 * is returned for each short objective.
 */
using Data.Person;
using Data.Quests.SportQuest;
using Logic.Facades;
using System.Linq;
using Data.Sport;

namespace Logic.Quests.SportQuest.SportLaneQuest
{
	public class SingleSportLaneQuest : SportQuest<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>,
		SportObjectiveData>
	{
		public SingleSportLaneQuest(SportLaneQuestData data) : base(data)
		{
		}

		public SportsmanCostUnit[] GetSporsmenShortage(LogicSportsmen sportsmanManager)
		{
			// Only objectives whose goal strictly exceeds the count are kept, so a goal equal to
			// the count yields no entry.
			var notCompleteObjectives = objectives.Where(o =>
				o.iterationsGoal > sportsmanManager.GetSportsmanCount(o.sportsmanType, state:
					new[] {PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete})).ToArray();
			var shortage = new SportsmanCostUnit[notCompleteObjectives.Length];

			for (var i = 0; i < notCompleteObjectives.Length; i++)
			{
				var currSportsmenCount = sportsmanManager.GetSportsmanCount(notCompleteObjectives[i].sportsmanType,
					state: new[] {PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete});
				shortage[i].sportsmanType = notCompleteObjectives[i].sportsmanType;
				// For example, a goal of 5 with 3 counted sportsmen gives a count of 2.
				shortage[i].count = notCompleteObjectives[i].iterationsGoal - currSportsmenCount;
			}

			return shortage;
		}
	}
}
