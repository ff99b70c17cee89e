/*
 * Serializable state of a juicer person: the shared PersonData fields plus the juice quest it
 * holds. It is built either from raw values or by wrapping an existing PersonData, and the
 * protected parameterless constructor is the one Json.NET uses on load.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// OptIn means only members marked [JsonProperty] are written, here and in the base class.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonJuicerData : PersonData
	{
		[JsonProperty] public GalraLio.MyGym.Data.Quests.Juicer.JuiceQuestData juiceQuestData = null;


		//=============================================================================================================
		public PersonJuicerData(int id, int level, string roomName, GalraLio.MyGym.Data.Quests.Juicer.JuiceQuestData juiceQuestData)
			: base(id, level, roomName)
		{
			this.juiceQuestData = juiceQuestData;
		}

		//=============================================================================================================
		public PersonJuicerData(PersonData other, GalraLio.MyGym.Data.Quests.Juicer.JuiceQuestData juiceQuestData)
			: base(other)
		{
			// Turns an existing person into a juicer: base(other) supplies the shared fields and
			// only the quest is new.
			this.juiceQuestData = juiceQuestData;
		}

		//=============================================================================================================
		[JsonConstructor]
		protected PersonJuicerData() : base()
		{
		}
	}
}
