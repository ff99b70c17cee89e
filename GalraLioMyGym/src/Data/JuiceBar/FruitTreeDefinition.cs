using System;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.JuiceBar
{
    /// <summary>
    /// One row of the fruit trees table: a tree of the juice bar, the fruit it grows, how many
    /// fruits it holds, how long one takes to grow, and what unlocking it costs.
    /// </summary>
    public class FruitTreeDefinition
    {
        public string name;
        public StorableType type;
        public int maxFruits;
        public TimeSpan regenTime;
        public int unlockLevel;
        public Cost.CostType costType;
        public int costAmount;

        public Cost Cost => new Cost(costType, costAmount, unlockLevel);
    }
}
