/*
 * Keeps an ordered list of quest logic objects and relays each added quest's completed and claimed
 * callbacks to the scope's own delegate fields, so a listener can subscribe once for the whole
 * group. The relays read those fields when a quest fires, not when it is added, so reassigning a
 * field later still reaches quests that were added earlier. Lookups are by position in the list.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Data.Quests;

namespace GalraLio.MyGym.Logic.Facades
{
    public class QuestScope<TQuestLogic, TQuestData> 
        where TQuestLogic : BaseQuestLogic<TQuestData>
        where TQuestData : BaseQuestData
    {
        protected List<TQuestLogic> quests { get; }
        
        /// <summary>
        /// Starts as a no-op lambda, so a relay can call it before anyone subscribes.
        /// </summary>
        public BaseQuestLogic<TQuestData>.OnQuestCompleted_Delegate onQuestCompleted =
            quest => { };

        public BaseQuestLogic<TQuestData>.OnQuestClaimed_Delegate onQuestClaimed =
            quest => { };
        
        
        public QuestScope()
        {
            quests = new List<TQuestLogic>();
        }
        
        public void AddQuest(TQuestLogic quest)
        {
            quests.Add(quest);
            
            // Overwrites any callback the quest already had, so a quest reports to the last scope
            // it was added to.
            quest.OnQuestCompleted_Callback = logic =>
            {
                onQuestCompleted(logic);
            };

            quest.OnQuestClaimed_Callback = logic =>
            {
                onQuestClaimed(logic);
            };
        }
        
        public void RemoveQuest(TQuestLogic quest)
        {
            quests.Remove(quest);
        }
        
        public void Clear()
        {
            quests.Clear();
        }
        
        /// <summary>
        /// Returns null rather than throwing when the index is out of range, e.g. index 3 on a list
        /// of 3.
        /// </summary>
        public TQuestLogic GetQuest(int index)
        {
            if (index < 0 || index >= quests.Count)
            {
                return null;
            }

            return quests[index];
        }
        
        /// <summary>
        /// Hands out the live list, so a caller's changes to it change the scope.
        /// </summary>
        public List<TQuestLogic> GetQuestList()
        {
            return quests;
        }
    }
}
