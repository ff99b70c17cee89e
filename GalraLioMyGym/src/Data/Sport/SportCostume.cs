/*
 * Links a costume id to a sportsman type, gender and body part.
 */
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data.Sport
{
    public class SportCostume
    {
        public SportsmanType sportsmanType;
        public PersonAppearance.Gender gender;
        public PersonAppearance.BodyPart.PartType bodyPart;
        public int costumeId;
    }
}
