/*
 * Wraps one rank achievement's saved data and decides whether it is done, either by counting steps
 * reported through CompleteSteps or by comparing the goal with a live game value read from the
 * shared static GameInfo. GetCurrentLevel maps each achievement type to one GameInfo query, and
 * GetCompleted compares that value or the stored step count with the goal. When CompleteSteps
 * finds the task done, it passes this task to the callback given to the constructor.
 */
using System;

using UnityEngine;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class LogicRankAchievementsTask
	{
		/// <summary>
		/// Shared by every task and read by GetCurrentLevel with no null check, so it must be
		/// assigned before any completion check on a level-based type.
		/// </summary>
		public static GameInfo gameInfo;
		
		public System.Action<LogicRankAchievementsTask> OnComplete_Callbak;

		public LogicRankAchievementsTask(RankAchievementsTaskData data, System.Action<LogicRankAchievementsTask> OnComplete)
		{
			this.data = data;
			this.OnComplete_Callbak = OnComplete;			
		}

		public RankAchievementsTaskData data { get; private set; }
		
		public bool completed => GetCompleted();
		
		public bool claimed { get => data.claimed; set => data.claimed = true; }
		
		public bool completedAndClaimed => completed && claimed;
		
		public RankAchievementType type => data.task.type;
		
		public int id => data.task.id;
		
		/// <summary>
		/// Rewards below one are raised to one, so a stored reward of 0 yields 1.
		/// </summary>
		public int reward => Math.Max(data.task.reward, 1);

		private bool GetCompleted()
		{
			var goal = data.task.goal;

			// For BuyEquip the live count is copied into stepsCompleted once it reaches the goal,
			// so the task stays completed if the count later drops; reading completed can
			// therefore change saved data.
			if (data.task.type == RankAchievementType.BuyEquip)
			{
				if (goal <= GetCurrentLevel())
				{
					data.stepsCompleted = GetCurrentLevel();
					return true;
				}
				else
				{
					return goal <= data.stepsCompleted;
				}
			}

			// A goal of zero or less never counts as completed for any type other than BuyEquip.
			if (goal > 0)
			{
				// Iteration tasks compare accumulated steps; all other task types compare the live
				// value from GetCurrentLevel.
				if (data.type == RankAchievementsTaskData.TaskType.Iteration)
				{
					if (goal <= data.stepsCompleted)
						return true;
				}
				else
				{
					if (goal <= GetCurrentLevel())
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Steps only accumulate for Iteration tasks; for other types the call just rechecks the
		/// live value. The callback fires on each call that finds the task completed, not only the
		/// first.
		/// </summary>
		public void CompleteSteps(int steps)
		{
			if (data.type == RankAchievementsTaskData.TaskType.Iteration)
			{
				data.stepsCompleted += steps;
			}
			
			if(completed)
			{
				OnComplete();
			}
		}

		private void OnComplete()
		{
			if(completed)
			{
				if(OnComplete_Callbak != null)
				{
					OnComplete_Callbak.Invoke(this);
				}
				else
				{
					Debug.LogError("LogicRankAchievementsTask OnComplete_Callbak == null");
				}
			}
			else
			{
				Debug.LogError("trying to comple uncompleted rank achievement task");
			}
		}

		public int GetCurrentLevel()
		{
			if(type == RankAchievementType.ExpandGym)
			{
				return gameInfo.GetRoomExpandStage( RoomType.Club ) - 5;
			}
			else if(type == RankAchievementType.ReachLevel)
			{
				return gameInfo.GetPlayerLevel();
			}
			else if(type == RankAchievementType.ReachStyle)
			{
				return gameInfo.GetRoomStyle();
			}
			else if(type == RankAchievementType.GetDailyBonusDay)
			{
				return gameInfo.GetDailyBonusDay();
			}
			else if(type == RankAchievementType.ExpandStorage)
			{
				return gameInfo.GetStorageCapacity();
			}
			else if(type == RankAchievementType.OpenSportClub)
			{
				// Yields 1 once the sport club has an expansion stage above zero, otherwise 0, so
				// a goal of 1 means the room is open.
				return gameInfo.GetRoomExpandStage(RoomType.SportClub) <= 0 ? 0 : 1;
			}
			else if(type == RankAchievementType.OpenSportRoom)
			{
				return gameInfo.GetRoomExpandStage(RoomType.SportClub);
			}
			else if(type == RankAchievementType.ExpandSportbench)
			{
				return gameInfo.GetSportsmenCapacity();
			}
			else if(type == RankAchievementType.BuyEquip)
			{
				// Counts this task's id among Training equipment, and only when that count is zero
				// falls back to the Sport subtype.
				int training = gameInfo.GetEquipCount(id, EstateType.Subtype.Training);
				if(training == 0)
					training = gameInfo.GetEquipCount(id, EstateType.Subtype.Sport);
				return training;
			}
			else if(type == RankAchievementType.BuyAnyTraining)
			{
				return gameInfo.GetEquipCount(-1, EstateType.Subtype.Training);
			}
			else if(type == RankAchievementType.BuyDecorTotal)
			{
				int decor = gameInfo.GetEquipCount(-1, EstateType.Subtype.Decor);
				int activeDecor = gameInfo.GetEquipCount(-1, EstateType.Subtype.ActiveDecor);
				return decor + activeDecor;
			}
			else if(type == RankAchievementType.BuyTree)
			{
				return gameInfo.GetTreeAvailability( id ) ? 1 : 0;
			}
			
			// Types not listed report 0, so level-based tasks of those types never complete.
			return 0;
		}

	}
}
