/*
 * Keeps one quest's saved data and works out its progress, completion, claim state and timer
 * expiry, announcing each change through injected signals typed by the concrete quest class.
 * Progress enters through CompleteStep or CompleteSteps, which cap the stored count at the goal
 * and dispatch QuestCompleted once Completed holds. Claim succeeds only after completion, and the
 * timer is advanced by OnPostLoad after loading and checked by UpdateTime. Subclasses supply the
 * data through the constructor and may override the goal, done count, rewards and the OnClaim and
 * OnTimeRunOut hooks.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Quests.Base;
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using UnityEngine;
using ExpReward = GalraLio.MyGym.Logic.Rewards.Types.ExpReward;
using ICurrency = GalraLio.MyGym.Logic.Currencies.ICurrency;
using StorableType = GalraLio.MyGym.Logic.Storables.StorableType;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// TLogic is meant to be the concrete quest class itself: each dispatch sends this cast to
    /// TLogic, so a subclass that names another type as TLogic would send null to listeners.
    /// </summary>
    public abstract class BaseQuestLogic<TLogic, TData>
        : IBaseQuestLogicTime
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData
    {
        #region God Injections
        [Inject] public QuestCompleted<TLogic, TData> QuestCompleted { get; set; }
        [Inject] public QuestClaimed<TLogic, TData> QuestClaimed { get; set; }
        [Inject] public QuestSeen<TLogic, TData> QuestSeen { get; set; }
        [Inject] public QuestTimeRunOut<TLogic, TData> QuestTimeRunOut { get; set; }
        #endregion
        
        #region Public properties
        public QuestStage QuestStage => GetQuestStage();
        /// <summary>
        /// A null timer marks an untimed quest: OnPostLoad and UpdateTime skip it, and the manager
        /// counts such quests in ActualQuestsCount.
        /// </summary>
        public TimerFloat Timer { get => data.timer; protected set => data.timer = value; }

        /// <summary>
        /// With the default goal of 1, a single CompleteStep completes the quest; subclasses change
        /// this by overriding IterationsGoal and IterationsDone.
        /// </summary>
        public virtual bool Completed => IterationsDone >= IterationsGoal;

        public virtual bool Claimed =>
            data.claimed;

        public virtual QuestType Type =>
            data.type;

        /// <summary>
        /// The default struct has a null RewardItems list, so subclasses that expose rewards
        /// override this.
        /// </summary>
        public virtual QuestRewards Reward =>
            default;

        public virtual Dictionary<StorableType, int> RewardResource =>
            new Dictionary<StorableType, int>();

        public virtual int IterationsGoal =>
            1;

        public virtual int IterationsDone =>
            data.iterationsDone;

        public virtual bool IsNew => data.isNew;
        public virtual bool IsDeleted => data.deleted;
        #endregion

        #region Protected fields
        protected TData data;
        #endregion

        #region Ctors
        protected BaseQuestLogic(TData data)
        {
            this.data = data;
        }
        #endregion

        #region Public methods
        public TData Serialize() =>
            data;

        /// <summary>
        /// The stored count is capped at the goal, so each further call at the goal leaves it
        /// unchanged but dispatches QuestCompleted again.
        /// </summary>
        public virtual void CompleteStep()
        {
            data.iterationsDone++;

            if (data.iterationsDone > IterationsGoal)
            {
                data.iterationsDone = IterationsGoal;
            }

            if (Completed)
            {
                Complete();
            }
        }

        /// <summary>
        /// Example: goal 3, done 1, steps 5 gives 6, which is capped to 3; Completed is then true
        /// and QuestCompleted is dispatched.
        /// </summary>
        public virtual void CompleteSteps(int steps)
        {
            data.iterationsDone += steps;

            if (data.iterationsDone > IterationsGoal)
            {
                data.iterationsDone = IterationsGoal;
            }

            if (Completed)
            {
                Complete();
            }
        }

        /// <summary>
        /// The claimed flag is set before OnClaim and the QuestClaimed dispatch, so both see the
        /// quest as claimed; an uncompleted quest logs an error and returns false without changing
        /// anything.
        /// </summary>
        public virtual bool Claim()
        {
            if (Completed)
            {
                data.claimed = true;
                
                OnClaim();
                QuestClaimed.Dispatch(this as TLogic);
                return true;
            }

            Debug.LogError("Trying to Claim uncompleted quest");
            return false;
        }

        /// <summary>
        /// Advances the saved timer by the seconds elapsed since saving; loadTimeUTC is not used
        /// here.
        /// </summary>
        public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            data.timer?.FastForward((float)timePassedSinceSave.TotalSeconds);
        }

        public virtual void Subscribe() { }

        public virtual void Unsubscribe() { }

        public void WasSeen()
        {
            data.deleted = false;
            data.isNew = false;
            
            // Unlike the other signals, QuestSeen is checked for null, so this call does nothing
            // when it was not injected.
            QuestSeen?.Dispatch(this as TLogic);
        }

        public QuestStage GetQuestStage()
        {
            // Completion takes precedence: a quest that is both new and completed reports
            // Completed.
            return Completed ? QuestStage.Completed : (IsNew ? QuestStage.New : QuestStage.InProgress);
        }
        #endregion

        #region Private methods
        void Complete()
        {
            if (Completed)
            {
                QuestCompleted.Dispatch(this as TLogic);
                return;
            }

            Debug.LogError("Trying to complete uncompleted quest");
        }

        public void UpdateTime()
        {
            // With a null timer the lifted comparison is false, so untimed quests never run out; a
            // timed one dispatches again on every call once it reaches zero.
            if (data.timer?.SecondsToFinish <= 0)
            {
                OnTimeRunOut();
            }
        }
        #endregion

        #region virtual methods
        /// <summary>
        /// Runs after the claimed flag is set and before QuestClaimed is dispatched.
        /// </summary>
        protected virtual void OnClaim() { }

        protected virtual void OnTimeRunOut()
        {
            QuestTimeRunOut.Dispatch(this as TLogic);
        }
        #endregion
    }
}
