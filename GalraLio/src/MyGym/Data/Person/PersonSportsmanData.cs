/*
 * Serializable state of a sportsman person: the shared PersonData fields, the sportsman kind and
 * the id of the exercise it is doing. Both public constructors start with no exercise.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Sport;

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
			// InvalidId means no exercise is in progress yet.
			this.currentSportExerciseId = SportExercise.InvalidId;
		}

		//-------------------------------------------------------------------------------------------------------------
		public PersonSportsmanData(PersonData other, SportsmanType sportsmenType) : base(other)
		{
			// A person converted from plain PersonData gets the given sportsman kind and, like a
			// fresh one, no current exercise.
			this.sportsmanType = sportsmenType;
			this.currentSportExerciseId = SportExercise.InvalidId;
		}


		//=============================================================================================================
		[JsonConstructor]
		protected PersonSportsmanData() : base()
		{
		}
	}
}
