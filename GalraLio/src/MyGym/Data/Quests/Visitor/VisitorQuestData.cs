/*
 * Quest data tied to one visitor by id, with an active coins multiplier; its type is always
 * Visitor.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests.Visitor
{
	[JsonObject (MemberSerialization.OptIn, IsReference=true)] 
	public class VisitorQuestData : BaseQuestData
	{
		[JsonProperty]
		public int visitorId;
		[JsonProperty]
		public float activeCoinsMultiplier;

		public VisitorQuestData(int visitorId) : base(GalraLio.MyGym.Data.Quests.QuestType.Visitor)
		{
			this.visitorId = visitorId;
		}
	}
}
