using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.View;

namespace GalraLio.MyGym.Data.Quests
{
	/// <summary>
	/// IsReference keeps a quest shared by several owners as one object after a save/load round
	/// trip.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn, IsReference=true)] 
	public abstract class BaseQuestData
	{
		[JsonProperty]
		public bool claimed;
		[JsonProperty]
		public QuestType type;
		[JsonProperty]
		public int iterationsDone;
		/// <summary>
		/// May be null; GetTime then returns an empty string.
		/// </summary>
		[JsonProperty]
		public TimerFloat timer;
		/// <summary>
		/// Unlike the other fields, true on creation and kept true until cleared elsewhere.
		/// </summary>
		[JsonProperty]
		public bool isNew = true;
		/// <summary>
		/// Set when the player discards the quest (its cooldown then runs); cleared when it is seen again.
		/// </summary>
		[JsonProperty]
		public bool deleted;
		/// <summary>
		/// The visitor doing this quest becomes a sportsman when leaving after it.
		/// </summary>
		[JsonProperty]
		public bool shouldBecomeSportsman;


		//-------------------------------------------------------------------------------------------------------------
		public BaseQuestData(QuestType type)
		{
			this.type = type;
		}

		//-------------------------------------------------------------------------------------------------------------
		public string GetTime()
		{
			if (timer != null)
			{
				return PrintHelper.GetTimeString(timer.timeSpan);
			}
			return string.Empty;
		}
	}
}
