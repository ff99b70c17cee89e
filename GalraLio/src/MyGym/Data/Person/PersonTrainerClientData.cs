/*
 * Marks a visitor as a trainer's client; it adds no fields and only copies an existing visitor,
 * quest reference included.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Only [JsonProperty] members of the visitor and person bases are serialized.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonTrainerClientData : PersonVisitorData
	{
		//=============================================================================================================
		public PersonTrainerClientData(PersonVisitorData other)
			: base(other)
		{
		}

		//=============================================================================================================
		[JsonConstructor]
		protected PersonTrainerClientData() : base()
		{
		}
	}
}
