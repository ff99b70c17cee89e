/*
 * Keeps a mutable, ordered list of quest logic objects of one quest kind. Callers add, remove or
 * clear quests, and read them one at a time by index or all at once as the list.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Facades
{
    public class QuestScope<TQuestLogic, TQuestData> where TQuestLogic : BaseQuestLogic<TQuestLogic, TQuestData> where TQuestData : BaseQuestData
    {
        public QuestScope()
        {
            quests = new List<TQuestLogic>();
        }

        protected List<TQuestLogic> quests { get; }

        public void AddQuest(TQuestLogic quest) => quests.Add(quest);
        public void RemoveQuest(TQuestLogic quest) => quests.Remove(quest);

        public void Clear() => quests.Clear();

        public TQuestLogic GetQuest(int index)
        {
            // An index below zero or at or past Count returns null instead of throwing, so callers
            // must null-check the result.
            if ((index < 0) || (index >= quests.Count)) return null;
            return quests[index];
        }

        /// <summary>
        /// Returns the same list the scope uses, not a copy, so changes made through the result
        /// also change the scope.
        /// </summary>
        public List<TQuestLogic> GetQuestList() => quests;
    }
}
