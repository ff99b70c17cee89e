/*
 * Serializable state of a visitor: the shared PersonData fields plus the visitor's quest. A
 * protected copy constructor lets subclasses wrap an existing visitor.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Person
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonVisitorData : PersonData
	{
		/// <summary>
		/// The quest class uses IsReference, so a quest object shared by several holders is written
		/// once and stays shared after loading.
		/// </summary>
		[JsonProperty]
		public GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestData visitorQuestData = null;


		//=============================================================================================================
		public PersonVisitorData(int id, int level, string roomName, GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestData visitorQuestData)
			: base(id, level, roomName)
		{
			this.visitorQuestData = visitorQuestData;
		}

		//=============================================================================================================
		protected PersonVisitorData(PersonVisitorData other)
			: base(other)
		{
			// Copies the reference, so the copy and the original point to the same quest object.
			this.visitorQuestData = other.visitorQuestData;
		}

		//=============================================================================================================
		[JsonConstructor]
		protected PersonVisitorData() : base()
		{
		}
	}
}
