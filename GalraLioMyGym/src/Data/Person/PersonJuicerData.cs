/*
 * Adds one JuiceQuestData to the PersonData fields; Json.NET saves it as a marked field of an
 * opt-in class. An instance is built fresh from id, level and room, or from a copy of an existing
 * PersonData with the given quest attached.
 */
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Room;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Person
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PersonJuicerData : PersonData
    {
        [JsonProperty]
        public JuiceQuestData juiceQuestData;

        public PersonJuicerData(int id, int level, RoomType roomName, JuiceQuestData juiceQuestData)
            : base(id, level, roomName)
        {
            this.juiceQuestData = juiceQuestData;
        }

        public PersonJuicerData(PersonData other, JuiceQuestData juiceQuestData)
            : base(other)
        {
            this.juiceQuestData = juiceQuestData;
        }

        [JsonConstructor]
        protected PersonJuicerData() { }
    }
}
