/*
 * Fills one row of a quest objective list with one objective's icon and count text, picked by
 * index from time- or lane-quest view data through either SetObjective overload.
 */
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Quests
{
    /// <summary>
    /// One objective of a sport quest: the icon of the sportsman asked for and the "have/needed"
    /// count.
    /// </summary>
    public class LaneQuestObjectiveItem : UIBaseViewListItem
    {
        public void SetObjective(BaseSportQuestInfoViewData<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData, int objectiveIndex)
        {
            // objectiveIndex must be below viewData.objectivesCount, or the array access throws
            // IndexOutOfRangeException.
            Show(viewData.objectives[objectiveIndex]);
        }

        public void SetObjective(BaseSportQuestInfoViewData<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData, int objectiveIndex)
        {
            Show(viewData.objectives[objectiveIndex]);
        }

        private void Show(SportQuestObjectiveViewData objective)
        {
            genericView.SetSprite("objectiveIcon", objective.icon);
            genericView.SetText("objectiveCount", objective.countText);
        }
    }
}
