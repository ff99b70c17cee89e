/*
 * Keeps the list of live quest logic objects for one quest kind and relays their completion, claim
 * and time-run-out callbacks to its own public events. AddQuest puts a quest at the front of the
 * list, optionally stores its data in a caller-supplied collection, and points the quest's three
 * callback fields at the manager's virtual handlers. RemoveQuest undoes the list and storage
 * steps. Counting helpers query the list, and ScheduleSave forwards save requests to the game
 * core.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public abstract class BaseQuestManager<QuestLogicT, QuestDataT> : BaseLogicNested where QuestLogicT : BaseQuestLogic<QuestDataT> where QuestDataT : BaseQuestData
	{
		// Methods
		public BaseQuestManager (GalraLio.MyGym.Logic.Core.IGameCore gameCore) : base (gameCore)
		{
			// Starts with room for initialQuestsCapacity quests; the list still grows past that.
			this._quests = new List<QuestLogicT> (initialQuestsCapacity);
		}
		
		public virtual void OnDestroy ()
		{
		    foreach (QuestLogicT quest in this.quests)
		        quest.UnSubscribe ();
		}
		
		public int UnclaimedQuestsCount ()
		{
			return this._quests.Count ((QuestLogicT x) => {
			    return !x.Claimed;
			});
		}
		
		protected void ScheduleSave (ScheduledSaveType type = ScheduledSaveType.SaveOnThisFrame)
		{
		    this.gameCore.ScheduleSave (type);
		}
		
		public virtual int NewQuests ()
		{
			return this._quests.Count ((QuestLogicT x) => {
			    return x.IsNew;
			});
		}
		
		/// <summary>
		/// Counts quests with no timer attached, so a daily quest that was claimed and is waiting
		/// out its refresh timer is left out.
		/// </summary>
		public int ActualQuestsCount ()
		{
			return this._quests.Count ((QuestLogicT x) => {
			    return x.Timer == null;
			});
		}
		
		protected virtual void AddQuest (QuestLogicT quest, ICollection<QuestDataT> dataStorage)
		{
		    // Inserting at index 0 keeps the newest quest first in the list.
		    this._quests.Insert (0, quest);
			
			if (dataStorage != null)
			    quest.AddSelfToDataStorage (dataStorage);

			// Assigning overwrites any callbacks already set on the quest, so it reports only to
			// this manager; because Claim clears the claimed callback after use, re-adding a quest
			// is what restores it.
			quest.OnQuestClaimed_Callback = OnQuestClaimed;
			quest.OnQuestCompleted_Callback = OnQuestCompleted;
			quest.OnTimeRunOut_Callback = OnTimeRunOut;
		}
		
		/// <summary>
		/// A null dataStorage leaves storage untouched, just as in AddQuest.
		/// </summary>
		protected void RemoveQuest (QuestLogicT quest, ICollection<QuestDataT> dataStorage)
		{
			this._quests.Remove (quest);
			
			if (dataStorage != null)
			    quest.RemoveSelfFromDataStorage (dataStorage);
			
		    quest.UnSubscribe ();
		}

		protected static readonly int initialQuestsCapacity = 64;

        public event BaseQuestLogic<QuestDataT>.OnQuestCompleted_Delegate OnQuestCompleted_Callback;

        public event BaseQuestLogic<QuestDataT>.OnQuestClaimed_Delegate OnQuestClaimed_Callback;

        public event BaseQuestLogic<QuestDataT>.OnTimeRunOut_Delegate OnTimeRunOut_Callback;

        /// <summary>
        /// Exposes the live list rather than a copy, so callers that edit it change the manager's
        /// state.
        /// </summary>
        public List<QuestLogicT> quests {
			get {
				return this._quests;
			}
		}
		
		/// <summary>
		/// Subclasses can extend these handlers; the base versions only raise the matching event
		/// when it has subscribers.
		/// </summary>
		protected virtual void OnQuestCompleted (BaseQuestLogic<QuestDataT> quest)
		{
			if (this.OnQuestCompleted_Callback != null)
				this.OnQuestCompleted_Callback (quest);
		}
		
		protected virtual void OnQuestClaimed (BaseQuestLogic<QuestDataT> quest)
		{
			if (this.OnQuestClaimed_Callback != null)
				this.OnQuestClaimed_Callback (quest);
		}
		
		protected virtual void OnTimeRunOut (BaseQuestLogic<QuestDataT> quest)
		{
			if (this.OnTimeRunOut_Callback != null)
				this.OnTimeRunOut_Callback (quest);
		}

        // Fields
        protected List<QuestLogicT> _quests;
    }
}
