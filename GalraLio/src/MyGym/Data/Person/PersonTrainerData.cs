/*
 * Serializable state of a trainer: experience values, a manual level and a fixed array of client
 * ids. The public constructor fills every client slot with the invalid person id. The Json.NET
 * constructor leaves clientIds for the deserializer to fill.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Data.Person
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonTrainerData : PersonData
	{
		/// <summary>
		/// A new trainer has exactly this many client slots; the array length fixes the count.
		/// </summary>
		public const int maxClients = 4;

		[JsonProperty]
		public int experience;
		[JsonProperty]
		public float expFract;
		[JsonProperty]
		public int manualLevel;
		[JsonProperty]
		public int[] clientIds;


		//=============================================================================================================
		public PersonTrainerData(int id, int level, RoomType roomName)
			: base(id, level, roomName)
		{
			// Each slot starts as PersonData.InvalidId, so a new trainer has four empty client
			// slots.
			clientIds = new int[maxClients];
			for (int clientIdx = 0; clientIdx < clientIds.Length; clientIdx++)
			{
				clientIds[clientIdx] = PersonData.InvalidId;
			}
		}

		//=============================================================================================================
		[JsonConstructor]
		protected PersonTrainerData() : base()
		{
		}
	}
}
