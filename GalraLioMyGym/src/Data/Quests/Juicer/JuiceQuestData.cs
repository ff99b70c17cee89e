/*
 * Declares serialized quest save records, each deriving from BaseQuestData and passing its
 * QuestType to the base constructor. With OptIn only [JsonProperty] members are written, and
 * IsReference keeps shared instances as one object through JSON. Objective records extend
 * BaseQuestObjectiveData with what the objective targets, and SportObjectiveData orders by
 * iterationsGoal. Sport quests share an abstract base that carries a type id and rewards, and lane
 * and timed variants extend it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using UnityEngine;

namespace GalraLio.MyGym.Data.Quests.Juicer
{
	[JsonObject(MemberSerialization.OptIn, IsReference = true)]
	public class JuiceQuestData : BaseQuestData
	{
		[JsonProperty]
		public int juicerId;

		public JuiceQuestData(int juicerId) : base(QuestType.Juice)
		{
			// Juice quests start flagged as new.
			isNew = true;
			this.juicerId = juicerId;
		}
	}
}

namespace GalraLio.MyGym.Data.Quests.DailyQuest
{
	[JsonObject(MemberSerialization.OptIn, IsReference = true)]
	public class DailyQuestData : BaseQuestData
	{
		[JsonProperty]
		public DailyQuestType dailyQuestType;

		[JsonProperty]
		public int iterationsGoal;

		[JsonProperty]
		public int relatedId;

		[JsonProperty]
		public Exercise exercise;
			
		[JsonProperty]
		public EstateType equipment;
			
		[JsonProperty]
		public float complexity;

		[JsonProperty]
		public int Grade;

		[JsonProperty]
		public int rewardCoins = -1;

		[JsonProperty]
		public int rewardExp = -1;

		[JsonProperty]
		public Dictionary<GalraLio.MyGym.Logic.Storables.StorableType, int> rewardResource = new Dictionary<GalraLio.MyGym.Logic.Storables.StorableType, int>();

		/// <summary>
		/// The parameterless constructor gives Json.NET a way to create instances.
		/// </summary>
		public DailyQuestData() : base(QuestType.Daily)
		{
			
		}
	}
}

namespace GalraLio.MyGym.Data.Quests.Visitor
{
	public class VisitorQuestObjectiveData : BaseQuestObjectiveData
	{
		public VisitorQuestType type = VisitorQuestType.None;

		public ExerciseType exerciseType;

		public Exercise exercise;

		public int equipmentUpgradeLevel;

		public int accumulatedExperienceReward = 0;

		public int accumulatedCoinsReward = 0;
	}
}

namespace GalraLio.MyGym.Data.Quests.Visitor
{
	[JsonObject(MemberSerialization.OptIn, IsReference = true)]
	public class VisitorQuestData : BaseQuestData
	{
		[JsonProperty]
		public int visitorId;

		[JsonProperty]
		public float activeCoinsMultiplier;

		public VisitorQuestData(int visitorId) : base(QuestType.Visitor)
		{
			this.visitorId = visitorId;
		}
	}
}

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public class LaneQuestsCount
	{
		public int startLevel;
		public int questsCount;
	}
}

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public class SportObjectiveData : BaseQuestObjectiveData, IComparable<SportObjectiveData>
	{
		[JsonProperty]
		public SportsmanType sportsmanType;

		#region Interface ------> IComparable<SportObjectiveData>

		public int CompareTo(SportObjectiveData other)
		{
			// Sorts ascending by iterationsGoal: goals 3 and 5 give -2, so 3 comes first.
			return iterationsGoal - other.iterationsGoal;
		}

		#endregion
	}
}

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public class SportLaneQuestData : SportQuestData
	{
		[JsonProperty]
		public bool isQuestClaimed;

        /// <summary>
        /// The base constructor still tags this quest as QuestType.Sport.
        /// </summary>
        public SportLaneQuestData()
        {
        }
    }
}

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public abstract class SportQuestData : BaseQuestData
	{
		[JsonProperty]
		public string questTypeId = string.Empty;

		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		[JsonProperty]
		public SportQuestReward[] rewards = new SportQuestReward[0];

		public SportQuestData() : base(QuestType.Sport)
		{
			questTypeId = string.Empty;
		}
	}
}

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
    public class SportTimeQuestData : SportQuestData
    {
        [JsonProperty]
        public TimerFloat newQuestTimer;
    }
}
