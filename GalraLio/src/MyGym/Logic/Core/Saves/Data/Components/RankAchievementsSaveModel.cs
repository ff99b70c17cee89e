/*
 * Stores the current rank, starting at 1, and the rank task data list.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("RankAchievements")]
    public class RankAchievementsSaveModel : IComponentSave
    {
        public int currentRank = 1;

        public List<RankAchievementsTaskData> tasksData = new List<RankAchievementsTaskData>();
    }
}
