/*
 * Wraps one quest data record with the logic for progress, completion, claiming and a refresh
 * timer. It reports these moments through three public callback fields that an owner assigns.
 * Progress calls raise iterationsDone, clamp it to IterationsGoal and fire the completed callback.
 * Claim marks the data claimed, runs the OnClaim hook, then fires and clears the claimed callback.
 * The timer lives in the data: OnPostLoad advances it by the offline gap, and UpdateTime or a
 * RefreshTime read fires the run-out callback once it hits zero. Subclasses override the virtual
 * properties to supply goal, reward and newness.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Timer;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
	public abstract class BaseQuestLogic<QuestDataT> : IBaseQuestLogicTime where QuestDataT : GalraLio.MyGym.Data.Quests.BaseQuestData
	{
		// Methods
		public BaseQuestLogic(QuestDataT data)
		{
		    this.data = data;
		}
		
		/// <summary>
		/// Does nothing when data is null; paired with AddSelfToDataStorage so the data record
		/// moves in and out of the caller's collection together with this logic object.
		/// </summary>
		public void RemoveSelfFromDataStorage (ICollection<QuestDataT> dataStorage)
		{
			if (this.data != null) {
				dataStorage.Remove (this.data);
			}
		}
		
		public void AddSelfToDataStorage (ICollection<QuestDataT> dataStorage)
		{
			if (this.data != null)
				dataStorage.Add (this.data);
		}
		
		/// <summary>
		/// Adds one step, clamps to the goal and fires the completed callback whenever the quest
		/// stands completed, including when it was already completed before this call, so listeners
		/// can see the same completion more than once.
		/// </summary>
		public virtual void CompleteStep()
		{
		    data.iterationsDone++;
			if (data.iterationsDone > IterationsGoal)
			    data.iterationsDone = IterationsGoal;
		
		    if (Completed)
		        Complete ();
		}
		
		public virtual void CompleteSteps (int steps)
		{
		    // Example: goal 3 with 2 done and steps 5 gives 7, clamped back to 3, so Completed
		    // holds and the completed callback fires.
		    data.iterationsDone += steps;
			if (data.iterationsDone > IterationsGoal)
			    data.iterationsDone = IterationsGoal;
		
		    if (Completed)
		        Complete ();
		}
		
		private void Complete()
		{
			if (Completed)
			{
				if (OnQuestCompleted_Callback != null)
					OnQuestCompleted_Callback (this);
				else
					Debug.LogError ("OnQuestCompletedCallback is NULL");
			}
			else
				Debug.LogError ("Trying to complete uncompleted quest");
		}
		
		/// <summary>
		/// Sets claimed and runs OnClaim before notifying, so a listener already sees the claimed
		/// flag and anything OnClaim set up, such as a subclass's refresh timer; returns false with
		/// an error log when the quest is not completed.
		/// </summary>
		public virtual bool Claim()
		{
			if (Completed)
			{
			    data.claimed = true;
		
			    OnClaim ();
				if (OnQuestClaimed_Callback != null) {
				    // The callback is cleared before it is invoked, so each assignment notifies
				    // once; a later Claim finds it null and only logs an error while still
				    // returning true.
				    OnQuestClaimed_Delegate callback = OnQuestClaimed_Callback;
				    OnQuestClaimed_Callback = null;
				    callback (this);
				}
				else
					Debug.LogError ("OnQuestClaimedCallback is NULL");
		
				return true;
		    }
			
			Debug.LogError ("Trying to Claim uncompleted quest");
			return false;
		}
		
		protected virtual void OnClaim()
		{
		}
		
		/// <summary>
		/// Reading the time can fire the run-out callback: exactly 0 seconds triggers OnTimeRunOut
		/// and returns empty, more than 1 second returns the data's formatted time, and anything
		/// else, including no timer, returns empty.
		/// </summary>
		protected string GetRefreshTime()
		{
			if (data.timer != null)
			{
			    if (data.timer.secondsToFinish == 0)
			        OnTimeRunOut ();
			    else if (data.timer.secondsToFinish > 1)
			        return data.GetTime ();
			}
			
			return string.Empty;
		}
		
		protected virtual void OnTimeRunOut()
		{
			if (OnTimeRunOut_Callback != null)
				OnTimeRunOut_Callback (this);
			else
				Debug.LogError ("OnTimeRunOut_Callback is NULL");
		}
		
		/// <summary>
		/// Polling counterpart of the zero check in GetRefreshTime; it fires the run-out callback
		/// on every call while the timer sits at zero, without formatting any text.
		/// </summary>
		public void UpdateTime()
		{
			if (data.timer != null && data.timer.secondsToFinish == 0)
			    OnTimeRunOut ();
		}
		
		/// <summary>
		/// Advances the stored timer by the whole save-to-load gap in seconds, so a pending refresh
		/// keeps counting down while the game is closed.
		/// </summary>
		public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			if (data.timer != null)
			    data.timer.FastForward ((float)timePassedSinceSave.TotalSeconds);
		}
		
		public void UnSubscribe()
		{
		}
		
		public void WasSeen()
		{
		    data.isNew = false;
		}
		
		/// <summary>
		/// Completed outranks New: a completed quest whose IsNew is still true reports Complited.
		/// </summary>
		public GalraLio.MyGym.Data.Quests.QuestStage GetQuestStage()
		{
			if (Completed)
			    return GalraLio.MyGym.Data.Quests.QuestStage.Complited;
			if (IsNew)
			    return GalraLio.MyGym.Data.Quests.QuestStage.New;

		    return GalraLio.MyGym.Data.Quests.QuestStage.Active;
		}
        // Delegates
        public delegate void OnQuestClaimed_Delegate (BaseQuestLogic<QuestDataT> quest);

        public delegate void OnQuestCompleted_Delegate (BaseQuestLogic<QuestDataT> quest);

        public delegate void OnTimeRunOut_Delegate (BaseQuestLogic<QuestDataT> quest);

        // Fields
        /// Data
        protected QuestDataT data;

        /// Callbacks
        public OnQuestCompleted_Delegate OnQuestCompleted_Callback;

        public OnQuestClaimed_Delegate OnQuestClaimed_Callback;

        public OnTimeRunOut_Delegate OnTimeRunOut_Callback;

        /// <summary>
        /// Goes through the virtual IterationsDone and IterationsGoal, so a subclass overriding
        /// either also changes completion; with the base goal of 1, a single step completes the
        /// quest.
        /// </summary>
        public virtual bool Completed {
			get {
				return IterationsDone >= IterationsGoal;
			}
		}
		
		public virtual bool Claimed {
			get {
				return data.claimed;
			}
		}
		
		public virtual GalraLio.MyGym.Data.Quests.QuestType Type {
			get {
				return data.type;
			}
		}
		
		/// <summary>
		/// Base quests give an empty reward and no resource until a subclass overrides these.
		/// </summary>
		public virtual QuestReward Reward {
			get {
				return new QuestReward ();
			}
		}
		
		public virtual GalraLio.MyGym.Data.PlayerProfile.ResourceType RewardResource {
			get {
				return GalraLio.MyGym.Data.PlayerProfile.ResourceType.None;
			}
		}
		
		public virtual int IterationsGoal {
			get {
				return 1;
			}
		}
		
		public virtual int IterationsDone {
			get {
				return this.data.iterationsDone;
			}
		}
		
		public virtual bool IsNew {
			get {
				return data.isNew;
			}
		}
		
		public string RefreshTime {
			get {
				return GetRefreshTime ();
			}
		}
		
		public GalraLio.MyGym.Data.Quests.QuestStage QuestStage {
			get {
				return GetQuestStage ();
			}
		}
		
		/// Timer
		public TimerFloat Timer
		{
			get
			{
				return data.timer;
			}
			// Only subclasses may replace the timer; it is stored on the data record, so it
			// follows the data when that record is swapped.
			protected set
			{
				data.timer = value;
			}
		}
	}
}
