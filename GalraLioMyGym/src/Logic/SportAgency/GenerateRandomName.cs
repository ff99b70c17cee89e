using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Logic.SportAgency
{
    /// <summary>
    /// Makes a random person name for the gender (IPersonManager.GenerateRandomName); unique asks
    /// for a name no present person has.
    /// </summary>
    public delegate string GenerateRandomName(PersonAppearance.Gender gender, bool unique = true);
}
