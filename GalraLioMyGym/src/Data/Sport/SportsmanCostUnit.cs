using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>A line of a sportsmen purchase: how many sportsmen of one type.</summary>
    public struct SportsmanCostUnit
    {
        public SportsmanType sportsmanType;
        public int count;
    }
}
