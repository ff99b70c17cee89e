namespace GalraLio.MyGym.Data.Person
{
    /// <summary>
    /// One row of the sportsmen storage table: how many sportsmen the sport club holds at a level,
    /// and the resources (saws, helmets, ink, hammers) the expansion to it takes.
    /// </summary>
    public class SportsmenStorageCapacity
    {
        public int level;
        public int capacity;
        public int resource_1;
        public int resource_2;
        public int resource_3;
        public int resource_4;
    }
}
