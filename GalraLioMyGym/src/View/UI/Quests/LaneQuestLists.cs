using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Quests
{
    /// <summary>
    /// Tabs with the names of the lane quests.
    /// </summary>
    public class LaneQuestNamesList : UIViewSubList<LaneQuestNameItem>
    {
    }

    /// <summary>
    /// Rewards of the lane quest on screen, one entry per reward.
    /// </summary>
    public class LaneQuestRewardsList : UIViewSubList<LaneQuestRewardItem>
    {
        public void SetReward(BaseSportQuestInfoViewData<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData)
        {
            UpdateItemsCount(viewData.rewardsCount);
            for (var i = 0; i < viewData.rewardsCount; i++)
            {
                this[i].SetReward(viewData, i);
            }
        }

        public void SetReward(BaseSportQuestInfoViewData<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData)
        {
            UpdateItemsCount(viewData.rewardsCount);
            for (var i = 0; i < viewData.rewardsCount; i++)
            {
                this[i].SetReward(viewData, i);
            }
        }
    }
}
