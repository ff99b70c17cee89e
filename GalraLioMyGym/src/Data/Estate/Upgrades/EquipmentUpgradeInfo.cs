using System;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Data.Estate.Upgrades
{
    /// <summary>
    /// One row of the equipment upgrades table: upgrading an estate type to a level, the player
    /// level that allows it and its price. The table is keyed by (estate type id, level).
    /// </summary>
    public class EquipmentUpgradeInfo
    {
        public struct Key : IEquatable<Key>
        {
            public int id;
            public int level;

            public Key(int id, int level)
            {
                this.id = id;
                this.level = level;
            }

            public bool Equals(Key other) => id == other.id && level == other.level;
            public override bool Equals(object obj) => obj is Key other && Equals(other);
            public override int GetHashCode() => (id * 397) ^ level;
            public override string ToString() => $"{id}/{level}";
        }

        public int id;
        public int level;
        public int unlockLevel;
        public Cost.CostType costType = Cost.CostType.CoinsOnly;
        public int costAmount;

        public ItemPrice Price => new Cost(costType, costAmount, unlockLevel).ToItemPrice();
    }
}
