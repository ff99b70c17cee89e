/*
 * A visitor subtype with no extra fields, made only by copying an existing PersonVisitorData
 * (quest included) or by Json.NET.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Data.Person
{
    [JsonObject(MemberSerialization.OptIn)]
	public class PersonTrainerClientData : PersonVisitorData
	{
		public PersonTrainerClientData(PersonVisitorData other)
			: base(other) { }

		[JsonConstructor]
		protected PersonTrainerClientData() { }
	}
}
