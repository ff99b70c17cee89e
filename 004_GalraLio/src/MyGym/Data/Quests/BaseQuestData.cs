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
