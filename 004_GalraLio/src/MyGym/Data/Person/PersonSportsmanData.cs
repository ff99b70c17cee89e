using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Person
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonSportsmanData : PersonData
	{
		[JsonProperty]
		public SportsmanType sportsmanType;
		[JsonProperty]
		public int currentSportExerciseId;

		//-------------------------------------------------------------------------------------------------------------
		public PersonSportsmanData(int id, int level, string roomName, SportsmanType sportsmenType) : base(id, level, roomName)
		{
			this.sportsmanType = sportsmenType;
			// -1 means no exercise is in progress yet.
			this.currentSportExerciseId = -1;
		}

		//-------------------------------------------------------------------------------------------------------------
		public PersonSportsmanData(PersonData other, SportsmanType sportsmenType) : base(other)
		{
			this.sportsmanType = sportsmenType;
			this.currentSportExerciseId = -1;
		}


		//=============================================================================================================
		[JsonConstructor]
		protected PersonSportsmanData() : base()
		{
		}
	}
}
