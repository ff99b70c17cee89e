/*
 * Adds a sportsman type and the id of the current sport exercise to the PersonData fields, and
 * Json.NET saves both. The second constructor turns any PersonData into a sportsman, taking the
 * type from its argument because PersonData has none. A saved exercise id comes back only through
 * deserialization.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Data.Person
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PersonSportsmanData : PersonData
	{
        [JsonProperty] public SportsmanType sportsmanType;
        [JsonProperty] public int currentSportExerciseId;

        public PersonSportsmanData(int id, int level, RoomType roomName, SportsmanType sportsmenType)
            : base(id, level, roomName)
        {
            this.sportsmanType = sportsmenType;
            // InvalidId: no sport exercise is set yet. Both constructors start from this value.
            this.currentSportExerciseId = SportExercise.InvalidId;
        }

        public PersonSportsmanData(PersonData other, SportsmanType sportsmenType)
            : base(other)
        {
            this.sportsmanType = sportsmenType;
            this.currentSportExerciseId = SportExercise.InvalidId;
        }

        [JsonConstructor]
        protected PersonSportsmanData() { }
    }
}
