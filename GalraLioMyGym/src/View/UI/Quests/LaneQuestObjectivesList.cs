/*
 * Fills a reusable list of objective rows from quest view data. Each SetObjectives overload, one
 * for time quests and one for lane quests, resizes the list to the objective count and hands row i
 * the view data and index i.
 */
using System.Linq;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.View.UI.Base;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.View.UI.Quests
{
    internal class LaneQuestObjectivesList : UIViewSubList<LaneQuestObjectiveItem>
    {
        public void SetObjectives(BaseSportQuestInfoViewData<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData)
        {
            UpdateItemsCount(viewData.objectivesCount);

            for (var i = 0; i < viewData.objectivesCount; i++)
            {
                this[i].SetObjective(viewData, i);
            }
        }

        public void SetObjectives(BaseSportQuestInfoViewData<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData)
        {
            UpdateItemsCount(viewData.objectivesCount);

            for (var i = 0; i < viewData.objectivesCount; i++)
            {
                this[i].SetObjective(viewData, i);
            }
        }
        
        protected override LaneQuestObjectiveItem CreateNewItem()
        {
            var newItem = base.CreateNewItem();
            // Each of the 30 characters is the first digit of a random integer in 0..99998, e.g. a
            // draw of 4271 gives '4', so the alias is a string of decimal digits.
            newItem.GetComponent<UIGenericView>().alias = new string(Enumerable.Repeat(0, 30).Select(i => Random.Range(0, 99999).ToString()[0]).ToArray());
            return newItem;
        }
    }
}
