/*
 * Fills a quest reward slot through its generic view: each overload sets the "rewardIcon" sprite
 * and the "rewardCount" text and hides "completedIcon". The first two overloads read
 * rewards[rewardIndex] from time-quest or lane-quest info, so rewardIndex must be within that
 * list. The third takes a single reward directly.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Quests
{
  public class LaneQuestRewardItem : UIBaseViewListItem
  {
    public void SetReward(BaseSportQuestInfoViewData<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>,SportObjectiveData> viewData, int rewardIndex)
    {
      genericView.SetSprite("rewardIcon", viewData.rewards[rewardIndex].icon);
			genericView.SetText("rewardCount", viewData.rewards[rewardIndex].countTxt);
			genericView.SetActive("completedIcon", false);
		}

    public void SetReward(BaseSportQuestInfoViewData<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData, int rewardIndex)
    {
      genericView.SetSprite("rewardIcon", viewData.rewards[rewardIndex].icon);
      genericView.SetText("rewardCount", viewData.rewards[rewardIndex].countTxt);
      genericView.SetActive("completedIcon", false);
    }

    public void SetReward(SportQuestRewardViewData viewData)
    {
      genericView.SetSprite("rewardIcon", viewData.icon);
      genericView.SetText("rewardCount", viewData.countTxt);
      genericView.SetActive("completedIcon", false);
    }
	}
}
