/*
 * Purchase offer whose public fields are all serialized, since opt-out mode writes everything not
 * ignored.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data.SportAgency
{
	[JsonObject(MemberSerialization.OptOut)]
	public class SportAgencyBuySlot
	{
		public SportsmanType type;
		public string name;
		public PersonAppearance.Gender gender;
		public Cost cost;
		/// <summary>
		/// Starts false for a new offer.
		/// </summary>
		public bool isSold = false;
	}
}
