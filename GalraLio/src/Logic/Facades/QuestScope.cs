/*
 * Holds an ordered list of quest logic objects and relays each added quest's completed and claimed
 * callbacks to the scope's own public delegates, so one subscriber can watch every quest in the
 * list. Quests are looked up by list position, and an out-of-range index gives null.
 */
using System.Collections.Generic;
using Data.Quests;
using Logic.Quests.Base;
using UnityEngine;

namespace Logic.Facades
{
    public class QuestScope<TQuestLogic, TQuestData>
        where TQuestLogic : BaseQuestLogic<TQuestData>
        where TQuestData : BaseQuestData
    {        
        /// <summary>
        /// These start as no-op lambdas so the forwarding lambdas set in AddQuest can invoke them
        /// without a null check; they may be replaced at any time, since each callback reads the
        /// field when it fires.
        /// </summary>
        public BaseQuestLogic<TQuestData>.OnQuestCompleted_Delegate onQuestCompleted = (BaseQuestLogic<TQuestData> _) => { };
        public BaseQuestLogic<TQuestData>.OnQuestClaimed_Delegate onQuestClaimed = (BaseQuestLogic<TQuestData> _) => { };

        #region Data

        private readonly List<TQuestLogic> _quests;

        #endregion Data

        public QuestScope()
        {
            _quests = new List<TQuestLogic>();
        }

        protected List<TQuestLogic> quests
        {
            get { return _quests; }
        }

        public void AddQuest(TQuestLogic quest)
        {
            quests.Add(quest);

            quest.OnQuestCompleted_Callback = (BaseQuestLogic<TQuestData> questLogic) => onQuestCompleted(questLogic);
            quest.OnQuestClaimed_Callback = (BaseQuestLogic<TQuestData> questLogic) => onQuestClaimed(questLogic);
        }

        public void RemoveQuest(TQuestLogic quest)
        {
            quests.Remove(quest);
        }

        public void Clear()
        {
            quests.Clear();
        }

        public TQuestLogic GetQuest(int index)
        {
            if (index < 0 || index >= quests.Count) return null;

            return quests[index];
        }

        /// <summary>
        /// Callers get the internal list itself, so changes they make change the scope.
        /// </summary>
        public List<TQuestLogic> GetQuestList()
        {
            return quests;
        }
    }
}
