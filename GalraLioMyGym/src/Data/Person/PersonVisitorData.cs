/*
 * Adds one VisitorQuestData to the PersonData fields, saved by Json.NET. The copy constructor is
 * protected, so only subclasses can copy a visitor, and the copy takes the source's quest data
 * along with the base fields.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Data.Person
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PersonVisitorData : PersonData
    {
        [JsonProperty]
        public VisitorQuestData visitorQuestData;

        public PersonVisitorData(int id, int level, RoomType roomName, VisitorQuestData visitorQuestData)
            : base(id, level, roomName)
        {
            this.visitorQuestData = visitorQuestData;
        }

        protected PersonVisitorData(PersonVisitorData other)
            : base(other)
        {
            visitorQuestData = other.visitorQuestData;
        }

        [JsonConstructor]
        protected PersonVisitorData() { }
    }
}
