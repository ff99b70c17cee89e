/*
 * Saved list of person data, plus the sportsmen storage level.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Data.Person {
    public struct PersonsPersistentData {
        public List<PersonData> personsData;
        public int sportsmenStorageLevel;
    }
}
