/*
 * Daily quest logic built on the base quest, taking goal, reward and type from its data record and
 * building title texts from the quest type. Claiming starts a refresh timer whose length grows
 * with the level reported by the getCurrentLevel delegate, sends a daily-activity event and
 * subscribes the quest to time updates. Running out of time notifies the owner and unsubscribes.
 * After load it re-subscribes timed quests, recovers claimed quests that lost their timer and
 * fills rewards for older DailyQuest records. SetNewData swaps in a fresh data record while
 * keeping the external storage in step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Events;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    /// <summary>
    /// Opt-in serialization: only members explicitly marked for JSON are written.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class DailyQuestLogic : BaseQuestLogic<DailyQuestData>
    {
        public DailyQuestLogic(DailyQuestData data) : base(data) { }

        /// <summary>
        /// The reward always pairs coins with experience, using the amounts stored in the data.
        /// </summary>
        public override QuestReward Reward => new QuestReward(QuestRewardType.CoinsAndExperience, data.rewardCoins, data.rewardExp);
        public override ResourceType RewardResource => data.rewardResource;

        public override int IterationsGoal => data.iterationsGoal;
        /// <summary>
        /// Before completion, newness comes from the data flag; once completed, the quest counts as
        /// new until claimed, so completed and unclaimed is new while completed and claimed is not.
        /// </summary>
        public override bool IsNew => !Completed ? data.isNew : !Claimed;
		
		public DailyQuestType DailyQuestType => data.dailyQuestType;
		public int RelatedId => data.relatedId;
		public GalraLio.MyGym.Data.Exercise Exercise => data.exercise;
		public GalraLio.MyGym.Data.Estate.EstateType Equipment => data.equipment;

        public string Title => GetTitle();
		public string SubTitle => GetSubTitle();
		public float Complexity => data.complexity;



        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);

			if (Timer != null)
            {
                // A timer that survived the save means a refresh is pending, so the quest rejoins
                // the time-update listeners.
                StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
			}

			// A claimed quest with no timer would never refresh; running the run-out path hands it
			// to the owner's callback instead.
			if (data.timer == null && Claimed)
			{
				Debug.LogWarning("DailyQestLogic - OnPostLoad: no timer in claimed test. Trying to recreate");
				OnTimeRunOut();
			}
				
		    // Проверка, что квест выдан до добавления логики выдачи наград за дейлик квест
			if (DailyQuestType == DailyQuestType.DailyQuest && data.rewardResource == ResourceType.None)
			{
				// Integer Range excludes its upper bound, so coins become 1 or 2; experience
				// becomes 1.
				data.rewardCoins = UnityEngine.Random.Range(1, 3);
				data.rewardExp = UnityEngine.Random.Range(1,1);
				data.rewardResource = ResourceType.Expand_01;
			}
        }

		public override void CompleteStep()
		{
			// With the debug booster on, every type except DailyQuest jumps 100 steps, which the
			// base clamps to the goal, so any goal up to 100 completes at once.
			if(DebugHacks.questsBooster && DailyQuestType != DailyQuestType.DailyQuest)
			    base.CompleteSteps(100);
			else
			    base.CompleteStep();
		}

		public override void CompleteSteps(int steps)
		{
			if(DebugHacks.questsBooster && DailyQuestType != DailyQuestType.DailyQuest)
			    base.CompleteSteps(100);
			else
			    base.CompleteSteps(steps);
		}

		#region New quest

		/// <summary>
		/// Removal must run before the swap and addition after it, since both act on the current
		/// data; the logic object and its callbacks stay the same.
		/// </summary>
		public void SetNewData(DailyQuestData data, ICollection<DailyQuestData> dataStorage)
        {
			RemoveSelfFromDataStorage(dataStorage);
            this.data = data;
			AddSelfToDataStorage(dataStorage);
        }

		#endregion //New quest
		
		#region Repair
		public ResourceType GetRepairResource()
		{
            return GalraLio.MyGym.Data.PlayerProfile.ResourceType.Equip_01;
        }
		#endregion //Repair

		/// <summary>
		/// Refresh time adds 300 s per level above 3 on top of MIN and is clamped to [MIN, 3600];
		/// for level 5 the step term is 2 * 300 = 600 s, and with no level delegate the full 3600 s
		/// is used.
		/// </summary>
		protected override void OnClaim ()
		{
			float time;
			if (getCurrentLevel != null)
				time = TIME_TO_REFRESH_QUEST_MIN + TIME_TO_REFRESH_QUEST_STEP * (getCurrentLevel () - 3);
			else 
				time = TIME_TO_REFRESH_QUEST_MAX;
			
			time = Mathf.Clamp (time, TIME_TO_REFRESH_QUEST_MIN, TIME_TO_REFRESH_QUEST_MAX);
			data.timer = new TimerFloat (time);
			
			// The DailyQuest type gets its timer completed at once instead of waiting out the
			// computed time.
			if (DailyQuestType == DailyQuestType.DailyQuest)
			    data.timer.Complete ();
			
			// Sent after the timer exists, so time-update listeners receive a quest that already
			// has one.
			StaticEvent<CompleteDailyActivity.Delegate>.Send ();
		    StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send (this);
		}
		
		protected override void OnTimeRunOut()
		{
			// The owner is notified first, then the quest leaves time updates.
			base.OnTimeRunOut();
        	StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send (this);
		}

		private string GetTitle()
		{
			// Each type maps to its own localization key; unknown types fall back to the default
			// title key.
			switch (this.data.dailyQuestType)
			{									  
				case DailyQuestType.Stats:
					return Loc.Get("dailyQuestTypeStatsQuestTitle");
				case DailyQuestType.Exercise:
					return Loc.Get("dailyQuestTypeExerciseQuestTitle");
				case DailyQuestType.ExerciseTier:
					return Loc.Get("dailyQuestTypeExerciseTierQuestTitle");
				case DailyQuestType.ExerciseTotal:
					return Loc.Get("dailyQuestTypeExerciseTotalQuestTitle");
				case DailyQuestType.Equipment:
					return Loc.Get("dailyQuestTypeEquipmentQuestTitle");
				case DailyQuestType.VisitorQuest:
					return Loc.Get("dailyQuestTypeVisitorQuestQuestTitle");
				case DailyQuestType.DailyQuest:
					// This case passes the key through Loc.Get like the others.
					return Loc.Get("dailyQuestTypeDailyQuestQuestTitle");
				case DailyQuestType.ClaimDailyReward:
					return Loc.Get("dailyQuestTypeClaimDailyRewardQuestTitle");
				case DailyQuestType.VideoAd:
					return Loc.Get("dailyQuestTypeVideoAdQuestTitle");
				default:
					return Loc.Get("dailyQuestTypedefaultQuestTitle");
			}
		}
		private string GetSubTitle()
		{
			DailyQuestType type = this.data.dailyQuestType;
			
			// The related id is cast to ExerciseType and passed as a format argument.
			if (type == DailyQuestType.Stats)
				return Loc.Get("dailyQuestTypeStatsQuestSubTitle", (ExerciseType)this.data.relatedId);
			
			if (type == DailyQuestType.Exercise)
				return Loc.Get("dailyQuestTypeExerciseQuestSubTitle", Loc.Get(this.data.exercise.locNameId));
			
			if (type == DailyQuestType.ExerciseTier)
			{
				string tier = string.Empty;
				string seriesOfTier = string.Empty;
				
				// Only related ids 1 to 3 name a tier; any other value logs an error and uses the
				// default tier texts.
				switch (this.data.relatedId)
				{
					case 1:
						tier = Loc.Get("dailyQuestFirstTierName");
						seriesOfTier = Loc.Get("dailyQuestFirstOrderOfOftier");
						break;
					case 2:
						tier = Loc.Get("dailyQuestSecondTierName");
						seriesOfTier = Loc.Get("dailyQuestSecondOrderOfOftier");
						break;
					case 3:
						tier = Loc.Get("dailyQuestThirdTierName");
						seriesOfTier = Loc.Get("dailyQuestThirdOrderOfOftier");
						break;
					default:
						tier = Loc.Get("dailyQuestDefaultTierName");
						seriesOfTier = Loc.Get("dailyQuestDefaultOrderOfOftier");
						UnityEngine.Debug.LogError ("Wrong tier type");
						break;
				}
				return Loc.Get("dailyQuestTypeExerciseTierQuestSubTitle", tier, seriesOfTier);
			}
			
			if (type == DailyQuestType.ExerciseTotal)
				return Loc.Get("dailyQuestTypeExerciseTotalQuestSubTitle");
			
			// The Exercise and Equipment subtitles localize the item's own name first and insert
			// it into the template.
			if (type == DailyQuestType.Equipment)
				return Loc.Get("dailyQuestTypeEquipmentQuestSubTitle", Loc.Get(this.data.equipment.locNameId));
			
			if (type == DailyQuestType.VisitorQuest)
				return Loc.Get("dailyQuestTypeVisitorQuestQuestSubTitle");
			
			if (type == DailyQuestType.DailyQuest)
				return Loc.Get("dailyQuestTypeDailyQuestQuestSubTitle");
			
			if (type == DailyQuestType.ClaimDailyReward)
				return Loc.Get("dailyQuestTypeClaimDailyRewardQuestSubTitle");

			if (type == DailyQuestType.VideoAd)
				return Loc.Get("dailyQuestTypeVideoAdQuestSubTitle");

			return Loc.Get("dailyQuestDefaultQuestSubTitle");
		}
		
        private static float TIME_TO_REFRESH_QUEST_MAX = 3600f; //60 min
        private static float TIME_TO_REFRESH_QUEST_MIN;
        private static float TIME_TO_REFRESH_QUEST_STEP = 300f; //5 min

        /// <summary>
        /// Set by the owner to supply the player level; while it stays null, claims use the maximum
        /// refresh time.
        /// </summary>
        public delegate int GetCurrentLevel_delegate ();

        public GetCurrentLevel_delegate getCurrentLevel;

    }
}
