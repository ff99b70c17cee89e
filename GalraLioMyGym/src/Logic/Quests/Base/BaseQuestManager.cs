/*
 * Holds a list of quests of one concrete type and reacts to their completed, claimed and timed-out
 * signals through overridable handlers. Start adds the listeners and OnDestroy unsubscribes every
 * quest, empties the list and removes the listeners. Quests enter through InsertQuest or AddQuest,
 * which subscribe each one, and leave through RemoveQuest or Clear, which unsubscribe them.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Storables;
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public abstract class BaseQuestManager<TLogic, TData> : BaseLogicNested
        where TLogic : BaseQuestLogic<TLogic, TData>
		where TData : BaseQuestData
    {
        #region Injections

        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public QuestCompleted<TLogic, TData> QuestCompleted { get; set; }
        [Inject] public QuestClaimed<TLogic, TData> QuestClaimed { get; set; }

        [Inject] public QuestTimeRunOut<TLogic, TData> QuestTimeRunOut { get; set; }

        #endregion

        /// <summary>
        /// Returns a new list, so callers cannot change the managed list through it.
        /// </summary>
        public List<TLogic> Quests => quests.ToList();
        protected readonly List<TLogic> quests = new List<TLogic>();

        public virtual void Start()
        {
            QuestCompleted.AddListener(OnQuestCompleted);
            QuestClaimed.AddListener(OnQuestClaimed);
            QuestTimeRunOut.AddListener(OnQuestTimeRunOut);
        }

        public virtual void OnDestroy()
        {
            Clear();
            QuestCompleted.RemoveListener(OnQuestCompleted);
            QuestClaimed.RemoveListener(OnQuestClaimed);
            QuestTimeRunOut.RemoveListener(OnQuestTimeRunOut);
        }

        public int UnclaimedQuestsCount()
        {
            return quests.Count(x => !x.Claimed);
        }

        public int ActualQuestsCount()
        {
            // Counts only quests without a timer.
            return quests.Count(x => x.Timer == null);
        }

        /// <summary>
        /// With the default index the quest is placed at the front of the list.
        /// </summary>
        protected virtual void InsertQuest(TLogic quest, int index = 0)
        {
            quests.Insert(index, quest);
            quest.Subscribe();
        }

        protected void AddQuest(TLogic quest)
        {
            quests.Add(quest);
            quest.Subscribe();
        }

        /// <summary>
        /// The index is read before removal; for a quest not in the list it is -1, and Unsubscribe
        /// is still called on it.
        /// </summary>
        protected int RemoveQuest(TLogic quest)
        {
            int index = quests.IndexOf(quest);

            quests.Remove(quest);

            quest.Unsubscribe();

            return index;
        }

        protected void Clear()
        {
            foreach (var quest in quests)
            {
                quest.Unsubscribe();
            }

            quests.Clear();
        }

        protected virtual void OnQuestCompleted(BaseQuestLogic<TLogic, TData> quest)
        {
            
        }

        protected virtual void OnQuestClaimed(BaseQuestLogic<TLogic, TData> quest)
        {

        }

        protected virtual void OnQuestTimeRunOut(BaseQuestLogic<TLogic, TData> quest)
        {

        }
    }
}
