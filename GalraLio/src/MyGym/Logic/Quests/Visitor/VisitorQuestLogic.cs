/*
 * Quest logic for one visitor's quest with at most three objectives. It credits exercise progress,
 * builds the reward including an optional video-ad coin multiplier, and derives trainer
 * experience, trainer level and skip price from the objectives. When the visitor is kicked, a
 * countdown timer sized by player level starts, the objectives are removed through a callback, the
 * visitor id is invalidated and the quest subscribes to time updates. When time runs out, it
 * unsubscribes again. The skip and objective-removal callbacks must be assigned from outside;
 * while they are null, their calls only log errors.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Events;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Visitor {
	public class VisitorQuestLogic : BaseQuestLogicWithObjectives<VisitorQuestData, VisitorQuestObjectiveLogic, VisitorQuestObjectiveData> {
		
		public override QuestReward Reward => new QuestReward(GetRewardType(), GetRewardCoins(), GetRewardExp(), GetPossibleCoinsMultiplier(), GetActiveCoinsMultiplier());
		public int VisitorId => data.visitorId;
		public bool IsSimpleExcercises => GetIsSimpleExercises();
		public bool IsSimpleEquipment => GetIsSimpleEquip();
		public int TrainerExp => GetTrainerExp();
		public int TrainerLevel => GetTrainerLevel();
		
		private Cost skipPrice = new Cost();
		private IGameCore gameCore;
		public OnStatsUp_Delegate OnStatsUp_Callback;
		public OnTrySkipVisitorQuest_Delegate OnTrySkipVisitorQuest_Callback;
		public RemoveObjectives_Delegate RemoveObjectives_Callback;
		
		public VisitorQuestLogic(VisitorQuestData visitorQuestData, IGameCore gameCore) : base(visitorQuestData) {
			this.gameCore = gameCore;
		}

		/// <summary>
		/// Null objective data leaves the quest without objectives. Only the first three entries
		/// are used, and the rest are dropped with an error log.
		/// </summary>
		public VisitorQuestLogic(VisitorQuestData visitorQuestData, VisitorQuestObjectiveData[] objectivesData, IGameCore gameCore) : base(visitorQuestData) {
			this.gameCore = gameCore;
			if (objectivesData == null) {
				return;
			}
			
			if (objectives != null) {
				for (int i = 0; i < objectivesData.Length; i++) {
					if (i >= 3)
						continue;

					VisitorQuestObjectiveLogic objective = new VisitorQuestObjectiveLogic(objectivesData[i]);
					AddObjective(objective);
				}

				if (objectivesData.Length > 3)
					Debug.LogErrorFormat("VisitorQuestLogic : trying to construct with {0} objectives. {1}", objectivesData.Length, StackTraceUtility.ExtractStackTrace());
			}
		}
		
		/// <summary>
		/// Adds an objective only while fewer than three exist; a fourth is dropped with a warning.
		/// </summary>
		public virtual void AddObjective(VisitorQuestObjectiveData data) {
			if (Objectives.Count < 3) {
				VisitorQuestObjectiveLogic objective = new VisitorQuestObjectiveLogic(data);
				AddObjective(objective);
			} else {
				Debug.LogWarningFormat("VisitorQuestLogic : trying to add more than 3 objectives {0}", StackTraceUtility.ExtractStackTrace());
			}
			
		}
		
		public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) {
			base.OnPostLoad(timePassedSinceSave, loadTimeUTC);
		
			// After loading, only a quest that has a timer subscribes to time updates again.
			if (Timer != null )
				StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
		}

		/// <summary>
		/// At most one Exercise objective and one Stats objective are credited per exercise: the
		/// first matching one of each type, in order. Objectives [Exercise A, Exercise B, Stats],
		/// all matching, credit A and Stats but not B.
		/// </summary>
		public void CompleteStep(Exercise exercise, int equipmentUpgradeLevel) {
			bool wasStatComplete = false;
			bool wasExerciseComplete = false;
			foreach (VisitorQuestObjectiveLogic objective in objectives) {
				if (wasExerciseComplete && wasStatComplete) {
					break;
				}
				
				if (objective.Type == VisitorQuestType.Exercise && !wasExerciseComplete) {
					if (objective.CanUseEquipment(exercise.equipment, exercise.tier)) {
						objective.CompleteSteps(exercise, equipmentUpgradeLevel);
						wasExerciseComplete = true;
					}
				} else if (objective.Type == VisitorQuestType.Stats && !wasStatComplete) {
					if (objective.CanUseEquipment(exercise.equipment, exercise.tier)) {
						objective.CompleteSteps(exercise, equipmentUpgradeLevel);
						wasStatComplete = true;
					}
				}
			}
			
			if (!wasStatComplete && !wasExerciseComplete)
				Debug.LogError("ACHTUNG: VisitorQuestLogic can't complete step");
		}

		public bool CanUseEquipment(EstateType estateType, int tier) {
			foreach (VisitorQuestObjectiveLogic objective in objectives) {
				if (objective.CanUseEquipment(estateType, tier))
					return true;
			}
			return false;
		}	
		
		public bool CanUseEquipment(EstateType estateType) {
			foreach (VisitorQuestObjectiveLogic objective in objectives) {
				if (objective.CanUseEquipment(estateType))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Timer lengths by player level are 60 up to level 8, 600 for levels 9 to 11, 1200 for
		/// levels 12 to 15, and 1800 above that. Autoplay uses 1.
		/// </summary>
		public void OnVisitorKick() {
			int timeToFinish_beginner = 60;
			int timeToFinish_middle = 600;
			int timeToFinish_advanced = 1200;
			int timeToFinish_expert = 1800;
			
			if (DebugHacks.autoPlay) {
				Timer = new TimerFloat(1);
			} else {
				var playerLvl = gameCore.playerProfile.level;
				if (playerLvl <= 8) {
					Timer = new TimerFloat(timeToFinish_beginner);
				} else if (playerLvl <= 11) {
					Timer = new TimerFloat(timeToFinish_middle);
				} else if (playerLvl <= 15) {
					Timer = new TimerFloat(timeToFinish_advanced);
				} else {
					Timer = new TimerFloat(timeToFinish_expert);
				}
			}

			if (RemoveObjectives_Callback != null)
				RemoveObjectives_Callback(this);
			else {
				Debug.LogError("RemoveObjectives_Callback == null");
			}
			// After this the quest belongs to no visitor, which HasUncompletedExerciseOnEquipment
			// checks against -1.
			data.visitorId = PersonData.InvalidId;
			StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
		}

		public void OnTrySkipQuest() {
			if (OnTrySkipVisitorQuest_Callback != null)
				OnTrySkipVisitorQuest_Callback(this);
			else {
				Debug.LogError("OnTrySkipVisitorQuest_Callback == null");
			}
		}
		
		/// <summary>
		/// The same Cost instance is overwritten and returned on each call, so an earlier result
		/// changes too. The remaining seconds are truncated to int, and the method needs a timer.
		/// </summary>
		public Cost PriceToSkip() {
			skipPrice.type = Cost.CostType.BucksOnly;
			skipPrice.value = DynamicPrice.GetSkipCost((int)Timer.secondsToFinish);
			return skipPrice;
		}
		
		/// <summary>
		/// Starts from a zero coin and zero experience reward, adds every objective's estimate,
		/// then sets both coin multipliers.
		/// </summary>
		public QuestEstimatedRewards CalculateEstimatedRewards(Data.Estate.Info.IEquipmentInfo equipmentInfo) {
			QuestEstimatedRewards estimatedRewards = new QuestEstimatedRewards(new QuestReward(
				this.GetRewardType(), 0, 0));
			foreach (VisitorQuestObjectiveLogic questObjective in this.objectives) {
				estimatedRewards += questObjective.CalculateEstimatedRewards(equipmentInfo);
			}
			estimatedRewards.baseReward.activeCoinsMultiplier = GetActiveCoinsMultiplier();
			estimatedRewards.baseReward.possibleCoinsMultiplier = GetPossibleCoinsMultiplier();
			return estimatedRewards;
		}

		public bool HasUncompletedExerciseOnEquipment(int equipId) {
			if (VisitorId == -1)
				return false;
			
			foreach (VisitorQuestObjectiveLogic objective in Objectives) {
				if (objective.Type == VisitorQuestType.Exercise && 
				    !objective.Completed && 
				    objective.Exercise.equipment.id == equipId) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Stores the currently possible multiplier as active and requests a save on this frame.
		/// </summary>
		public void ActivateCoinsMultiplier() {
			data.activeCoinsMultiplier = GetPossibleCoinsMultiplier();
			gameCore.ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);
		}
		
		protected override void OnTimeRunOut() {
			base.OnTimeRunOut();
			StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
		}

		/// <summary>
		/// The multiplier is nonzero only when the player's level reaches the configured level and
		/// the coin reward reaches the configured minimum; otherwise 0.
		/// </summary>
		private float GetPossibleCoinsMultiplier() {
			if (gameCore.playerProfile.level >= DataTables.instance.balanceData.Quests.VisitorQuests.VideoAdsRewardMultiplier.availableAtLevel
			&& GetRewardCoins() >= DataTables.instance.balanceData.Quests.VisitorQuests.VideoAdsRewardMultiplier.minCoinsRewardToEnable) {
				return DataTables.instance.balanceData.Quests.VisitorQuests.VideoAdsRewardMultiplier.coinsMultiplier;
			}
			return 0;
		}

		private float GetActiveCoinsMultiplier() {
			return data.activeCoinsMultiplier;
		}

		private bool GetIsSimpleExercises() {
			foreach (VisitorQuestObjectiveLogic objective in Objectives) {
				if (objective.Type == VisitorQuestType.Exercise && !objective.Exercise.IsSimple())
					return false;
			}
			return true;
		}

		private bool GetIsSimpleEquip() {
			foreach (VisitorQuestObjectiveLogic objective in Objectives) {
				if (objective.Type == VisitorQuestType.Exercise && !objective.Exercise.IsEquipSimple())
					return false;
			}
			return true;
		}

		private int GetTrainerLevel() {
			// Stats objectives count as 0, and Max needs at least one objective.
			return Objectives.Max(o => o.Type == VisitorQuestType.Exercise ? o.Exercise.equipment.trainerLevelRequirement : 0);
		}
		
		/// <summary>
		/// Experience is 1 plus the summed minutes of exercise objectives, truncated, plus the
		/// iteration goals of stats objectives. Exercises of 2.5 and 3 minutes plus a stats goal of
		/// 4 give 1 + 5.5 = 6.5, truncated to 6, plus 4, for 10.
		/// </summary>
		private int GetTrainerExp() {
			double estateExp = 1;
			int statsExp = 0;
			foreach (var objective in Objectives) {
				if (objective.Type == VisitorQuestType.Exercise) {
					estateExp += objective.Exercise.duration.TotalMinutes;
				} else if (objective.Type == VisitorQuestType.Stats) {
					int estateCompleteCount = objective.IterationsGoal;
					
					// All four exercise types add the iteration goal equally; any other type adds
					// nothing and logs an error.
					switch (objective.ExerciseType) {
						case Data.ExerciseType.Arms:
							statsExp += estateCompleteCount; 
							break;
						case Data.ExerciseType.Cardio:
							statsExp += estateCompleteCount; 
							break;
						case Data.ExerciseType.Legs:
							statsExp += estateCompleteCount; 
							break;
						case Data.ExerciseType.Torso:
							statsExp += estateCompleteCount;
							break;
						default:
							Debug.LogError("GetTrainerExp IMPOSIBRU !!!");
							break;
					}
				}
					
			}

			return (int)estateExp + statsExp;
		}
	}
}
