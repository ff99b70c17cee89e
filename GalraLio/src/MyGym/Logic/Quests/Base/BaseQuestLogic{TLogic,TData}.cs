/*
 * Base for quest logic that wraps a mutable data object: progress, the claim and seen flags and an
 * optional timer live in that object, and Serialize hands the same object back. Steps advance
 * progress up to IterationsGoal, and any step that leaves the quest completed dispatches
 * QuestCompleted; Claim and WasSeen dispatch their own signals. After a load, the timer is
 * fast-forwarded by the time since the save, and UpdateTime reports a run-out timer to
 * OnTimeRunOut_Callback.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
	public abstract class BaseQuestLogic<TLogic, TData> : IBaseQuestLogicTime
		where TLogic: BaseQuestLogic<TLogic, TData>
		where TData : BaseQuestData
	{
		protected TData data;

		public BaseQuestLogic<TLogic, TData>.OnTimeRunOut_Delegate OnTimeRunOut_Callback = null;

		[Inject] public QuestCompleted<TLogic, TData> QuestCompleted { get; set; }
		[Inject] public QuestClaimed<TLogic, TData> QuestClaimed { get; set; }
		[Inject] public QuestSeen<TLogic, TData> QuestSeen { get; set; }


		public QuestStage QuestStage => GetQuestStage();
		public TimerFloat Timer { get => data.timer; protected set => data.timer = value; }
		public virtual bool Completed => IterationsDone >= IterationsGoal;
		public virtual bool Claimed => data.claimed;
		public virtual QuestType Type => data.type;
		public virtual QuestRewards Reward => default;
		public virtual ResourceType RewardResource => ResourceType.None;
		public virtual int IterationsGoal => 1;
		public virtual int IterationsDone => data.iterationsDone;
		public virtual bool IsNew => data.isNew;
		
		protected BaseQuestLogic( TData data )
		{
			this.data = data;
		}

		public TData Serialize()
		{
			return data;
		}
		
		public virtual void CompleteStep()
		{
			data.iterationsDone++;

			// Clamping keeps the stored count within the goal, so extra steps on a finished quest
			// do not push it past the goal.
			if( data.iterationsDone > IterationsGoal )
			{
				data.iterationsDone = IterationsGoal;
			}

			if( Completed )
			{
				Complete();
			}
		}

		/// <summary>
		/// For example, with a goal of 3 and 2 done, 5 steps sum to 7, are clamped to 3 and
		/// complete the quest.
		/// </summary>
		public virtual void CompleteSteps( int steps )
		{
			data.iterationsDone += steps;

			if( data.iterationsDone > IterationsGoal )
			{
				data.iterationsDone = IterationsGoal;
			}

			if( Completed )
			{
				Complete();
			}
		}

		public virtual bool Claim()
		{
			if( Completed )
			{
				data.claimed = true;
				
				OnClaim();
				// The instance is passed as TLogic, the concrete quest type named in the class
				// constraint.
				QuestClaimed.Dispatch( this as TLogic );

				return true;
			}
			
			Debug.LogError( "Trying to Claim uncompleted quest" );
			return false;
		}

		public virtual void OnPostLoad( TimeSpan timePassedSinceSave, DateTime loadTimeUTC )
		{
			data.timer?.FastForward( ( float )timePassedSinceSave.TotalSeconds );
		}
		
		public virtual void Subscribe()
		{
		}

		public virtual void Unsubscribe()
		{
		}

		public void WasSeen()
		{
			data.isNew = false;
			QuestSeen?.Dispatch( this as TLogic );
		}

		public QuestStage GetQuestStage()
		{
			return Completed ? QuestStage.Completed :
				( IsNew ? QuestStage.New : QuestStage.InProgress );
		}

		private void Complete()
		{
			if( Completed )
			{
				QuestCompleted.Dispatch( this as TLogic );
			}
			else
			{
				Debug.LogError( "Trying to complete uncompleted quest" );
			}
		}

		public void UpdateTime()
		{
			// A null timer makes the lifted comparison false, so quests without a timer never run
			// out.
			if( data.timer?.SecondsToFinish <= 0f )
			{
				OnTimeRunOut();
			}
		}

		protected virtual void OnClaim() { }
		protected virtual void OnTimeRunOut()
		{
			if( OnTimeRunOut_Callback != null ) OnTimeRunOut_Callback( this );
			else Debug.LogError( "OnTimeRunOut_Callback is NULL" );
		}

		public delegate void OnTimeRunOut_Delegate( BaseQuestLogic<TLogic, TData> quest );
	}
}
